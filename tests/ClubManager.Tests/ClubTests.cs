using System;
using System.Data;
using System.IO;
using System.Linq;
using PelleRio;
using Xunit;

public class ClubTests
{
    // Under Mono a Club cannot be opened while its club table is empty, so every test starts
    // from a copy of a file holding one club.
    internal static Club Open(out string path)
    {
        path = Path.GetTempFileName();
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "club.xml"), path, true);
        return new Club(path);
    }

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
        Assert.Equal(expected, Rows(new Club(path)));

        string other = Path.GetTempFileName();
        Assert.True(c.SaveAs(other));
        c.AddClub("C2", "Second", "", "", "", "", "", "", "", "");
        Assert.Equal(expected, Rows(new Club(path)));
        Assert.Equal(2, new Club(other).Dataset.Tables["club"].Rows.Count);
    }

    [Fact]
    public void AddClubAndUpdateItsPin()
    {
        string path;
        Club c = Open(out path);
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
        Assert.Equal("F1", ((DataRowView)Assert.Single(c.fancier.List))["fanciernumber"]);
    }

    [Fact]
    public void AddAndUpdatePigeons()
    {
        string path;
        Club c = Open(out path);
        int fancier = c.AddFancier("F1", "One", "", "", "", "", "", "", "", "", "", "");
        int id = c.AddPigeon("SK-1", false, null, null, "2024-05-01 10:00:00");
        Assert.Equal(fancier, c.Dataset.Tables["pigeon"].Rows.Find(id)["fancier_id"]);
        Assert.Equal(-2, c.AddPigeon("SK-1", false, "", "", "2024-05-01 10:00:00"));
        Assert.Equal(0, c.UpdatePigeon("SK-1", true, "E9", "U9", "2024-06-01 08:00:00"));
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
        Assert.Equal(-1, c.AddFlight("Race C", "RA"));
        Assert.Equal(2, c.flights.Count);
    }
}
