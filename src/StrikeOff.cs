/*
 * Holds a strike-off report: location, timer record, pigeon list, loft clock, club system, fancier
 * licence and creation time. StrikeOffType and clock status come with defaults, so a report sent
 * without setting them still carries "final" and hasNtp. ToString prints nested objects by
 * reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

public class StrikeOff
{
    [JsonProperty("location")]
    public strangeLocationFormat Location { get; set; }

    [JsonProperty("pigeons")]
    public List<StrikeOffPigeon> Pigeons { get; set; }

    [JsonProperty("timerRec")]
    public TimerRec TimerRec { get; set; }

    [JsonProperty("loftClock")]
    public DeviceInfo LoftClock { get; set; }

    [JsonProperty("clubSystem")]
    public DeviceInfo ClubSystem { get; set; }

    [JsonProperty("fancierLicense")]
    public string FancierLicense { get; set; }

    [JsonProperty("requestCreatedAtMASDateTime")]
    public string RequestCreatedAtMASDateTime { get; set; }

    /// <summary>
    /// Defaults to "final" unless a caller sets another value.
    /// </summary>
    [JsonProperty("strikeOffType")]
    public string StrikeOffType { get; set; } = "final";
    [JsonProperty("clockStatus")]
    public ClockStatus LoftClockStatus { get; set; } = ClockStatus.hasNtp;

    /// <summary>
    /// Location has no ToString override, so it prints as its type name; TimerRec and DeviceInfo
    /// print their own fields.
    /// </summary>
    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}

/// <summary>
/// Serializes under "location" with lower-case latitude and longitude keys; both default to the
/// same fixed string when not set.
/// </summary>
public class strangeLocationFormat
{
    [JsonProperty("latitude")]
    public string latitude { get; set; } = "00:00:00,0";
    [JsonProperty("longitude")]
    public string longitude{ get; set; } = "00:00:00,0";
}
