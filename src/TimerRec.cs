using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

/// <summary>
/// Holds the timing record of a strike-off. It pairs the clock's own time with a reference time,
/// once at basketing and once at strike-off, for one club, flight and race. Every value stays a
/// string.
/// </summary>
public class TimerRec
{
    [JsonProperty("clubId")]
    public string ClubId { get; set; }

    [JsonProperty("flightId")]
    public string FlightId { get; set; }


    /// <summary>
    /// The own and reference times are sent side by side, so the receiving side can compare them;
    /// nothing here computes the difference.
    /// </summary>
    [JsonProperty("ownDateTimeAtBasketing")]
    public string OwnDateTimeAtBasketing { get; set; }

    [JsonProperty("ownDateTimeAtStrikeOff")]
    public string OwnDateTimeAtStrikeOff { get; set; }

    [JsonProperty("referenceDateTimeAtBasketing")]
    public string ReferenceDateTimeAtBasketing { get; set; }

    [JsonProperty("referenceDateTimeAtStrikeOff")]
    public string ReferenceDateTimeAtStrikeOff { get; set; }

    [JsonProperty("raceId")]
    public string RaceId { get; set; }


    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
