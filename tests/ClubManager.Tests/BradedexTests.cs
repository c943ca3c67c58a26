/*
 * Checks that a trace listener sends a client on loopback a greeting, then the Trace lines written
 * before and after the client connected. Also checks that the race model keeps fanciers and their
 * pigeons in the order added, with their text forms.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using BRADEDEX;
using Xunit;

public class BradedexTests
{
    [Fact]
    public void TraceLinesAreServedOverTcp()
    {
        int port = RaceServiceFixture.FreePort();
        var listener = new NetworkTraceListener(port, "Welcome");
        Trace.Listeners.Add(listener);
        try
        {
            // only this machine may read the trace
            Assert.Equal(IPAddress.Loopback, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Single(e => e.Port == port).Address);
            // This line is written before any client connects, yet the client reads it right after
            // the greeting, so the listener must hold earlier lines for new clients.
            Trace.WriteLine("first line");
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var reader = new StreamReader(client.GetStream());
                // With a five-second receive timeout, a missing line fails the test instead of
                // hanging it.
                client.ReceiveTimeout = 5000;
                Assert.Equal("Welcome", reader.ReadLine());
                Assert.Equal("first line", reader.ReadLine());
                // the listener adds the client to its list right after sending what came before
                Thread.Sleep(200);
                Trace.WriteLine("second line");
                Assert.Equal("second line", reader.ReadLine());
            }
        }
        finally
        {
            // Removing the listener from the process-wide Trace list keeps it out of other tests'
            // output.
            Trace.Listeners.Remove(listener);
            listener.Close();
        }
    }

    [Fact]
    public void RaceModelKeepsFanciersAndPigeons()
    {
        var race = new PXML("Race B");
        var one = new BRADEDEX.Fancier { Number = "F1", FirstName = "Jan", LastName = "One" };
        one.AddPigeon(new BRADEDEX.Pigeon { Country = "SK", ClubCode = "C1", Number = "1", Sex = "M" });
        one.AddPigeon(new BRADEDEX.Pigeon { Country = "SK", ClubCode = "C1", Number = "2", Sex = "F" });
        var two = new BRADEDEX.Fancier { Number = "F2", FirstName = "Eva", LastName = "Two" };
        two.AddPigeon(new BRADEDEX.Pigeon { Country = "SK", ClubCode = "C1", Number = "3", Sex = "F" });
        race.AddFancier(one);
        race.AddFancier(two);

        Assert.Equal("Race B", race.Racename);
        // A fancier prints as number, last name and first name; a pigeon prints as country, club
        // code, number and sex.
        Assert.Equal(new[] { "F1 One Jan", "F2 Two Eva" }, race.Fanciers.Select(f => f.ToString()));
        Assert.Equal(new[] { "SK C1 1 M", "SK C1 2 F", "SK C1 3 F" }, race.Fanciers.SelectMany(f => f.Pigeons).Select(p => p.ToString()));
    }
}
