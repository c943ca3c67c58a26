/*
 * Tests ApiClient against a separately started race service process. RaceServiceFixture picks a
 * free loopback port and runs RaceService.exe under mono with that port, the shared key and the
 * data.json beside the test binaries. It kills the process once the class's tests finish. xUnit
 * builds the fixture once and passes its Url to every RaceServiceTests instance, so all tests call
 * the same process. The tests open link sessions, link rings singly and in bulk, list races,
 * clubs, fanciers and flights, send a strike-off, and check that a wrong key throws and is logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// Starts the race service stand-in (stubs/RaceService) on a free port for the tests of this class.
public class RaceServiceFixture : IDisposable
{
    public const string Key = "test-key";
    public readonly string Url;
    readonly Process service;

    /// <summary>
    /// Binding to port 0 makes the OS pick an unused loopback port. The listener is stopped
    /// straight away, so the port is free for the service to bind.
    /// </summary>
    internal static int FreePort()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return port;
    }

    public RaceServiceFixture()
    {
        int port = FreePort();
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // Paths are quoted in the argument string so directories with spaces still reach the
        // service as single arguments. Output is redirected so the constructor can read from it.
        service = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} \"{3}\"",
            Path.Combine(dir, "RaceService.exe"), port, Key, Path.Combine(dir, "data.json")))
        { UseShellExecute = false, RedirectStandardOutput = true });
        // Blocks until the child writes its first line, so no test sends a request before the
        // service has produced output.
        service.StandardOutput.ReadLine();
        Url = "http://127.0.0.1:" + port + "/";
    }

    public void Dispose()
    {
        // xUnit calls this once, after the last test of the class.
        service.Kill();
    }
}

public class RaceServiceTests : IClassFixture<RaceServiceFixture>
{
    readonly string url;
    /// <summary>
    /// xUnit creates a new test class instance for each test, so each test gets its own ApiClient.
    /// </summary>
    readonly ApiClient client = new ApiClient();
    const string Key = RaceServiceFixture.Key;

    public RaceServiceTests(RaceServiceFixture service)
    {
        url = service.Url;
    }

    /// <summary>
    /// Opens a session for club C1 with the given licence. Later link calls put the returned
    /// SessionId in their URL.
    /// </summary>
    GetLinkSessionResponse OpenSession(string license)
    {
        var request = new LinkSessionRequest { ClubId = "C1", FancierLicense = license, ClubSystem = new DeviceInfo { Name = "ClubManager" } };
        return client.Post<GetLinkSessionResponse>(url + "linkSession", request, Key);
    }

    [Fact]
    public void OpenLinkSession()
    {
        GetLinkSessionResponse session = OpenSession("F1");
        Assert.Equal("0", session.ErrorCode);
        Assert.NotEmpty(session.SessionId);
        Assert.Equal(new[] { "Fancier One", "active", "48:00:00,0" }, new[] { session.Fancier.Name, session.Fancier.Status, session.Fancier.location.Latitude });

        // F3 is a licence the service doesn't know. The reply must carry a non-"0" code, an error
        // message naming the licence, and no Fancier.
        GetLinkSessionResponse unknown = OpenSession("F3");
        Assert.NotEqual("0", unknown.ErrorCode);
        Assert.Contains("F3", unknown.ErrorMessage);
        Assert.Null(unknown.Fancier);
    }

    [Fact]
    public void LinkRingThenListPigeons()
    {
        string session = OpenSession("F2").SessionId;
        var link = new PutLinkRequest { RecNum = 7, FedBand = "SK-2024-7", ElBand = "EL7", Uid = "U7", RequestCreatedAtMASDateTime = "2024-05-01T10:00:00" };
        PutLinkResponse linked = client.Put<PutLinkResponse>(url + "link/" + session, link, Key);
        Assert.Equal(new[] { "0", "7", session }, new[] { linked.ErrorCode, linked.RecNum, linked.SessionId });

        // Assert.Single requires F2 to have exactly this one pigeon after the link.
        Pigeon pigeon = Assert.Single(client.Get<GetPigeonsResponse>(url + "pigeons?fancierLicense=F2", Key).Pigeons);
        Assert.Equal(new[] { "F2", "SK-2024-7", "EL7", "U7" }, new[] { pigeon.FancierLicense, pigeon.FedBand, pigeon.ElBand, pigeon.Uid });

        // RecNum 7 is sent again in the same session with a different FedBand and must be refused.
        // A session id of "none" must be refused too.
        link.FedBand = "SK-2024-8";
        Assert.NotEqual("0", client.Put<PutLinkResponse>(url + "link/" + session, link, Key).ErrorCode);
        Assert.NotEqual("0", client.Put<PutLinkResponse>(url + "link/none", link, Key).ErrorCode);
    }

    [Fact]
    public void BulkLink()
    {
        var request = new PutLinkBulkRequest
        {
            clubId = "C1",
            Pigeons = new List<BulkPigeon>
            {
                new BulkPigeon { RecNum = "1", FedBand = "SK-2024-21", ElBand = "EL21" },
                new BulkPigeon { RecNum = "2", FedBand = "SK-2024-22", ElBand = "EL22" },
                new BulkPigeon { RecNum = "3", FedBand = "SK-2024-23", ElBand = "EL21" }
            }
        };
        List<PutLinkBulkResponse> replies = client.Put<List<PutLinkBulkResponse>>(url + "linkBulk", request, Key);
        // Replies come back in request order. The third pigeon repeats the first one's ElBand
        // EL21, so only RecNum 3 gets a non-zero code, 2.
        Assert.Equal(new[] { "1 0", "2 0", "3 2" }, replies.Select(r => r.RecNum + " " + r.ErrorCode));
    }

    [Fact]
    public void ListRacesClubsFanciersAndFlights()
    {
        Race race = client.Get<GetRacesResponse>(url + "races?clubId=C1", Key).Races.First();
        Assert.Equal(new[] { "R1", "FL1", "released" }, new[] { race.RaceId, race.FlightId, race.RaceStatus });
        Assert.Equal(2, client.Get<GetClubsResponse>(url + "clubs", Key).Clubs.Count);
        // Fanciers and Flights items are read as JObjects, so fields are picked by their JSON
        // names.
        Assert.Equal(new[] { "F1", "F2" }, client.Get<GetFanciersResponse>(url + "fanciers?clubId=C1", Key).Fanciers.Select(f => (string)((JObject)f)["license"]));
        Assert.Equal("Race D", (string)((JObject)Assert.Single(client.Get<GetFlightsResponse>(url + "flights?clubId=C2", Key).Flights))["name"]);
    }

    [Fact]
    public void SendStrikeOff()
    {
        string session = OpenSession("F1").SessionId;
        // Links EL31 to F1 first; the reply is not checked.
        client.Put<PutLinkResponse>(url + "link/" + session, new PutLinkRequest { RecNum = 1, FedBand = "SK-2024-31", ElBand = "EL31" }, Key);
        var strikeOff = new StrikeOff
        {
            FancierLicense = "F1",
            TimerRec = new TimerRec { ClubId = "C1", FlightId = "FL1", RaceId = "R1" },
            Pigeons = new List<StrikeOffPigeon> { new StrikeOffPigeon { ElBand = "EL31", FedBand = "SK-2024-31", DateTime = "2024-05-01T12:30:45.470" } }
        };
        // The test sets neither clockStatus nor strikeOffType, so this pins the values StrikeOff
        // serializes on its own.
        JObject json = JObject.Parse(JsonConvert.SerializeObject(strikeOff));
        Assert.Equal("hasNtp final", json["clockStatus"] + " " + json["strikeOffType"]);

        ApiResponse accepted = client.Post<ApiResponse>(url + "strikeOff", strikeOff, Key);
        // Here ErrorCode is compared as an int, unlike the string codes of the link responses.
        Assert.Equal(0, accepted.ErrorCode);
        Assert.Equal("EL31", (string)((JObject)Assert.Single(accepted.Pigeons))["elBand"]);

        strikeOff.TimerRec.RaceId = "R9";
        ApiResponse refused = client.Post<ApiResponse>(url + "strikeOff", strikeOff, Key);
        Assert.NotEqual(0, refused.ErrorCode);
        Assert.Contains("R9", refused.ErrorMessage);
    }

    [Fact]
    public void WrongKeyThrowsAndTheCallIsLogged()
    {
        client.ApiLogging = true;
        // Counts the lines already in api.log so that only the lines this call adds are examined.
        int lines = File.Exists("api.log") ? File.ReadAllLines("api.log").Length : 0;
        Assert.Throws<HttpRequestException>(() => client.Get<GetClubsResponse>(url + "clubs", "wrong"));
        // Single requires exactly one new log line, so the failed request is still logged, once,
        // with its URL and a tab before the method.
        string line = File.ReadAllLines("api.log").Skip(lines).Single();
        Assert.Contains(url + "clubs\tGET", line);
    }
}
