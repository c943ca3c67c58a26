/*
 * Tests Club against a private copy of a one-club file. Saved rows must reload unchanged. Add
 * methods return a row id or index, or negative codes for duplicates and missing parents. Fanciers
 * and pigeons attach to the current club and fancier. The race export writes the flight's date and
 * each fancier with its pigeons.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PelleRio;
using Xunit;

public class ClubTests
{
    // Under Mono a Club cannot be opened while its club table is empty, so every test starts
    // from a copy of a file holding one club.
    internal static Club Open(out string path)
    {
        // A temp file per test keeps tests apart. Overwrite is needed because GetTempFileName has
        // already created an empty file at that path.
        path = Path.GetTempFileName();
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "club.xml"), path, true);
        return new Club(path);
    }

    /// <summary>
    /// Flattens every table into lines of table name and field values, so two datasets compare
    /// equal only when all rows match in order.
    /// </summary>
    static string Rows(Club c)
    {
        return string.Join("\n", c.Dataset.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>()
            .Select(r => t.TableName + ":" + string.Join("|", r.ItemArray))));
    }

    [Fact]
    public void OpenSaveAndReopenGivesTheSameRows()
    {
        string path;
        Club c = Open(out path);
        Assert.Equal("C1", c.Dataset.Tables["club"].Rows[0]["club_id"]);
        c.AddFancier("F1", "Fancier One", "Street 1", "12345", "Town", "SK", "1", "2", "f@x", "S1", "48:00:00,0", "17:00:00,0");
        c.AddPigeon("SK-1", true, "E1", "U1", "2024-05-01 10:00:00");
        c.AddFlight("Race A", "RA");
        c.AddFlight("Race B", "RB", "48", "17", "Place", "SK");
        c.AddArivalFlight("Race B", "RB");
        Assert.True(c.Save());
        string expected = Rows(c);
        // Reopening from disk shows that Save wrote every row.
        Assert.Equal(expected, Rows(new Club(path)));

        string other = Path.GetTempFileName();
        Assert.True(c.SaveAs(other));
        // AddClub writes to disk on its own, and after SaveAs only to the new file: path keeps the
        // rows saved above, while other gains the second club.
        c.AddClub("C2", "Second", "", "", "", "", "", "", "", "");
        Assert.Equal(expected, Rows(new Club(path)));
        Assert.Equal(2, new Club(other).Dataset.Tables["club"].Rows.Count);
    }

    [Fact]
    public void AddClubAndUpdateItsPin()
    {
        string path;
        Club c = Open(out path);
        // The apostrophe in the id checks that UpdateClub still finds such a club. It returns 0
        // when found and -2 when no club has the id.
        Assert.Equal(1, c.AddClub("O'Neil", "Club", "", "", "", "", "", "", "", ""));
        Assert.Equal(0, c.UpdateClub("O'Neil", "1234"));
        Assert.Equal("1234", c.Dataset.Tables["club"].Rows[1]["pin"]);
        Assert.Equal(-2, c.UpdateClub("none", "1"));
    }

    [Fact]
    public void FancierGoesToTheCurrentClub()
    {
        string path;
        Club c = Open(out path);
        int club = c.AddClub("C2", "Second", "", "", "", "", "", "", "", "");
        c.club.Position = 1;
        int id = c.AddFancier("F2", "Two", "", "", "", "", "", "", "", "", "", "");
        Assert.Equal(club, c.Dataset.Tables["fancier"].Rows.Find(id)["club_id"]);
        c.club.Position = 0;
        c.AddFancier("F1", "One", "", "", "", "", "", "", "", "", "", "");
        // The fancier list shows only the current club's fanciers, so F2 of the second club is not
        // in it.
        Assert.Equal("F1", ((DataRowView)Assert.Single(c.fancier.List))["fanciernumber"]);
    }

    [Fact]
    public void AddAndUpdatePigeons()
    {
        string path;
        Club c = Open(out path);
        int fancier = c.AddFancier("F1", "One", "", "", "", "", "", "", "", "", "", "");
        // Null ring and UID are accepted, and the pigeon is tied to the fancier just added.
        int id = c.AddPigeon("SK-1", false, null, null, "2024-05-01 10:00:00");
        Assert.Equal(fancier, c.Dataset.Tables["pigeon"].Rows.Find(id)["fancier_id"]);
        Assert.Equal(-2, c.AddPigeon("SK-1", false, "", "", "2024-05-01 10:00:00"));
        Assert.Equal(0, c.UpdatePigeon("SK-1", true, "E9", "U9", "2024-06-01 08:00:00"));
        // A fresh Club shows that UpdatePigeon saved on its own, with the text time parsed into a
        // DateTime.
        DataRow p = new Club(path).Dataset.Tables["pigeon"].Rows[0];
        Assert.Equal(new object[] { true, "E9", "U9", new DateTime(2024, 6, 1, 8, 0, 0) },
            new[] { p["female"], p["el_ring"], p["el_uid"], p["linkingDateTime"] });
        Assert.Equal(-2, c.UpdatePigeon("SK-2", true, "", "", "2024-06-01 08:00:00"));
    }

    [Fact]
    public void FlightCodesAreUnique()
    {
        string path;
        Club c = Open(out path);
        Assert.Equal(0, c.AddFlight("Race A", "RA"));
        Assert.Equal(1, c.AddFlight("Race B", "RB", "48", "17", "Place", "SK"));
        // The first two flights give 0 and 1. Reusing code RA gives -1 and adds nothing, so the
        // count stays 2.
        Assert.Equal(-1, c.AddFlight("Race C", "RA"));
        Assert.Equal(2, c.flights.Count);
    }

    [Fact]
    public void AddArrivalFlights()
    {
        string path;
        Club c = Open(out path);
        Assert.Equal(0, c.AddArivalFlight("Race B", "RB"));
        Assert.Equal(1, c.AddArivalFlight("R7", "RC", "C1", "F1", "One", DateTime.Now, DateTime.Now, DateTime.Now,
            DateTime.Now, "info", "type", "vendor", "1.0", "SN1", "device", "2.0"));
        DataRowCollection rows = new Club(path).Dataset.Tables["arrival_flights"].Rows;
        Assert.Equal(new object[] { "Race B", "RB" }, new[] { rows[0]["name"], rows[0]["code"] });
        // The second row keeps raceId R7 and takes clubSystemName from the SN1 argument;
        // clubSystemVendor is BRADEDEX, not the vendor argument.
        Assert.Equal(new object[] { "R7", "SN1", "BRADEDEX" }, new[] { rows[1]["raceId"], rows[1]["clubSystemName"], rows[1]["clubSystemVendor"] });
    }

    [Fact]
    public void AddArrivalsOnceEach()
    {
        string path;
        Club c = Open(out path);
        int flight = c.AddArivalFlight("Race B", "RB");
        DateTime at = new DateTime(2024, 5, 1, 12, 30, 45, 470);
        int id = c.AddArrival("RB", "C1", "One", "F1", "17:00:00,0", "48:00:00,0", "E1", "SK-1", 1, 2, 3, 4, at, 0, 1, "");
        Assert.Equal(flight, c.Dataset.Tables["arrivals"].Rows.Find(id)["flight_id"]);
        // Repeating every argument gives -2, while the same arrival 10 ms later is accepted as
        // new, even without coordinates.
        Assert.Equal(-2, c.AddArrival("RB", "C1", "One", "F1", "17:00:00,0", "48:00:00,0", "E1", "SK-1", 1, 2, 3, 4, at, 0, 1, ""));
        Assert.True(c.AddArrival("RB", "C1", "One", "F1", "", "", "E1", "SK-1", 1, 2, 3, 4, at.AddMilliseconds(10), 0, 1, "") > id);
        // This overload takes the flight id directly, and an id with no flight gives -1.
        Assert.True(c.AddArrival(flight, "SK-2", "E2", "S", 2, at, "+01:00", 2, 0, 0, 0, "", 0) > id);
        Assert.Equal(-2, c.AddArrival(flight, "SK-2", "E2", "S", 2, at, "+01:00", 2, 0, 0, 0, "", 0));
        Assert.Equal(-1, c.AddArrival(flight + 5, "SK-3", "E3", "S", 2, at, "+01:00", 2, 0, 0, 0, "", 0));
        Assert.Equal(3, c.Dataset.Tables["arrivals"].Rows.Count);
    }

    [Fact]
    public void ExportRaceAsPXML()
    {
        string path;
        Club c = Open(out path);
        c.AddFlight("Race B", "RB", "48", "17", "Place", "SK");
        c.Dataset.Tables["flights"].Rows[0]["datetime"] = new DateTime(2024, 5, 1, 8, 15, 45);
        c.AddArivalFlight("Race B", "RB");
        DateTime at = new DateTime(2024, 5, 1, 12, 30, 45, 470);
        // The trailing zero character must not reach the file: the check below expects the
        // longitude 17:00:00,0 and the file must still parse as XML.
        c.AddArrival("RB", "C1", "One", "F1", "17:00:00,0\0", "48:00:00,0", "E1", "SK-1", 1, 0, 0, 0, at, 0, 1, "");
        c.AddArrival("RB", "C1", "One", "F1", "17:00:00,0", "48:00:00,0", "E2", "SK-2", 2, 0, 0, 0, at.AddMinutes(1), 0, 2, "");
        c.AddArrival("RB", "C1", "Two", "F2", "17:30:00,0", "48:30:00,0", "E3", "SK-3", 3, 0, 0, 0, at.AddHours(1), 0, 1, "");
        string file = Path.GetTempFileName();
        c.GeneratePXML("Race B", file);

        XElement race = XElement.Parse(File.ReadAllText(file));
        Assert.Equal("2024 5 1 8 15 45 Race B", string.Join(" ", new[] { "year", "month", "day", "hour", "minute", "second", "City" }
            .Select(n => (string)race.Element(n))));
        XElement[] fanciers = race.Elements("fancier").ToArray();
        Assert.Equal(new[] { "One", "Two" }, fanciers.Select(f => (string)f.Element("FirstName")));
        Assert.Equal("17:00:00,0 48:00:00,0 C1", string.Join(" ", new[] { "Longitude", "Latitude", "ClubNumber" }.Select(n => (string)fanciers[0].Element(n))));
        // Arrivals are grouped per fancier, so One has two pigeons and Two has one.
        Assert.Equal(new[] { 2, 1 }, fanciers.Select(f => f.Elements("pigeon").Count()));
        XElement pigeon = fanciers[0].Element("pigeon");
        // Each pigeon lists number, ring, two fields that are 1 here, then the arrival time, where
        // 470 ms appears as 47.
        Assert.Equal("SK-1 E1 1 1 2024 5 1 12 30 45 47", string.Join(" ", pigeon.Elements().Select(e => (string)e)));
    }

    [Fact]
    public void ExportRaceWithoutFlightHasEmptyDate()
    {
        string path;
        Club c = Open(out path);
        c.AddArivalFlight("Race X", "RX");
        string file = Path.GetTempFileName();
        c.GeneratePXML("Race X", file);
        // An arrival flight with no arrivals exports a race with no fancier elements.
        Assert.Empty(XElement.Parse(File.ReadAllText(file)).Elements("fancier"));
        c.AddArrival("RX", "C1", "One", "F1", "", "", "E1", "SK-1", 1, 0, 0, 0, DateTime.Now, 0, 1, "");
        c.GeneratePXML("Race X", file);
        XElement race = XElement.Parse(File.ReadAllText(file));
        // With no flight of that name, the date elements are still written, but empty.
        Assert.All(new[] { "year", "month", "day", "hour", "minute", "second" }, n => Assert.Equal("", (string)race.Element(n)));
        Assert.Single(race.Elements("fancier"));
    }
}
