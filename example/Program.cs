/*
 * Exercises the library end to end. It fills a fresh copy of the club file with a fancier, two
 * pigeons, a race and two arrivals, then saves it and exports the race. It packs the first arrival
 * into a binary clock record and reads it back. Last, it sends a link session, ring links, a
 * pigeon query and a strike-off to the race web service, reusing the pigeon and arrival rows made
 * above.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PelleRio;

// Example of the library: a club file, a race export, a clock record and the race web service.
// Arguments: the service's base URL and API key (example/run starts the stand-in and passes them).
class Example
{
    static void Main(string[] args)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        string file = Path.Combine(dir, "work.xml");
        // Overwriting makes each run start from club.xml; without it the second run would throw
        // because work.xml already exists.
        File.Copy(Path.Combine(dir, "club.xml"), file, true);

        var club = new Club(file);
        club.AddFancier("F1", "Fancier One", "Street 1", "12345", "Town", "SK", "", "", "", "", "48:00:00,0", "17:00:00,0");
        club.AddPigeon("SK-2024-1", false, "EL1", "U1", "2024-04-01 10:00:00");
        club.AddPigeon("SK-2024-2", true, "EL2", "U2", "2024-04-01 10:00:00");
        club.AddFlight("Race B", "RB", "49:00:00,0", "18:00:00,0", "Release Place", "SK");
        // The race export reads its date and time from this flight column; the arrival flight
        // added next carries the same name and code.
        club.Dataset.Tables["flights"].Rows[0]["datetime"] = new DateTime(2024, 5, 1, 8, 15, 45);
        club.AddArivalFlight("Race B", "RB");
        DateTime first = new DateTime(2024, 5, 1, 12, 30, 45, 470);
        club.AddArrival("RB", "C1", "Fancier One", "F1", "17:00:00,0", "48:00:00,0", "EL1", "SK-2024-1", 1, 1, 1, 1, first, 0, 1, "");
        club.AddArrival("RB", "C1", "Fancier One", "F1", "17:00:00,0", "48:00:00,0", "EL2", "SK-2024-2", 2, 2, 2, 2, first.AddSeconds(75), 0, 2, "");
        Console.WriteLine("Saved: " + club.Save());
        club.GeneratePXML("Race B", Path.Combine(dir, "race-b.pxml"));

        // Record layout: ring in 8 zero-padded bytes, year in 2 bytes big-endian (false), month to
        // second in 1 byte each, milliseconds in 2 bytes little-endian, 17 bytes in all. Here 2024
        // gives 07-E8 and 470 ms gives D6-01.
        var writer = new ByteWriter(16);
        writer.WriteString("EL1", 8);
        writer.WriteUInt((uint)first.Year, 2, false);
        foreach (int part in new[] { first.Month, first.Day, first.Hour, first.Minute, first.Second })
            writer.WriteUInt((uint)part, 1);
        writer.WriteUInt((uint)first.Millisecond, 2);
        byte[] record = writer.ToArray();
        Console.WriteLine("Clock record: " + BitConverter.ToString(record));
        var reader = new ByteReader(record);
        Console.WriteLine("Read back: {0} {1}-{2}-{3} {4}:{5}:{6}.{7}", reader.ReadString(8).TrimEnd('\0'), reader.ReadUInt(2, false),
            reader.ReadUInt(1), reader.ReadUInt(1), reader.ReadUInt(1), reader.ReadUInt(1), reader.ReadUInt(1), reader.ReadUInt(2));

        // Every call URL is this base plus a path, so the base must end with a slash.
        string url = args[0], key = args[1];
        var api = new ApiClient();
        var session = api.Post<GetLinkSessionResponse>(url + "linkSession",
            new LinkSessionRequest { ClubId = "C1", FancierLicense = "F1", ClubSystem = new DeviceInfo { Name = "ClubManager" } }, key);
        Console.WriteLine("Link session: " + session);
        int recNum = 0;
        // Record numbers run 1, 2 in row order, and the linking time is sent in sortable form,
        // such as 2024-04-01T10:00:00.
        foreach (DataRow pigeon in club.Dataset.Tables["pigeon"].Rows)
            Console.WriteLine("Link: " + api.Put<PutLinkResponse>(url + "link/" + session.SessionId, new PutLinkRequest
            {
                RecNum = ++recNum, FedBand = (string)pigeon["number"], ElBand = (string)pigeon["el_ring"], Uid = (string)pigeon["el_uid"],
                RequestCreatedAtMASDateTime = ((DateTime)pigeon["linkingDateTime"]).ToString("s")
            }, key));
        foreach (Pigeon pigeon in api.Get<GetPigeonsResponse>(url + "pigeons?fancierLicense=F1", key).Pigeons)
            Console.WriteLine("Pigeon: " + pigeon);

        // race R1 of club C1 in the stand-in's data
        var strikeOff = new StrikeOff
        {
            FancierLicense = "F1",
            TimerRec = new TimerRec { ClubId = "C1", FlightId = "FL1", RaceId = "R1" },
            Pigeons = club.Dataset.Tables["arrivals"].Rows.Cast<DataRow>().Select(a => new StrikeOffPigeon
            {
                ElBand = (string)a["el_ring"], FedBand = (string)a["pigeonnumber"], SeqNum = (int)a["basketing"],
                DateTime = ((DateTime)a["arrival"]).ToString("yyyy-MM-ddTHH:mm:ss.fff")
            }).ToList()
        };
        // Each arrival row becomes one strike-off pigeon with its time in milliseconds, as
        // 2024-05-01T12:30:45.470 for the first. The ring links above were sent before this for
        // the same electronic rings.
        var reply = api.Post<ApiResponse>(url + "strikeOff", strikeOff, key);
        Console.WriteLine("Strike-off: " + reply);
        reply.Pigeons.ForEach(p => Console.WriteLine("Accepted: " + ((Newtonsoft.Json.Linq.JObject)p).ToString(Newtonsoft.Json.Formatting.None)));
    }
}
