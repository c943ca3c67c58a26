/*
 * Holds a reply of races plus an error code and message, in string form. Each Race keeps its ids,
 * dates and status exactly as the JSON gives them, with no date parsing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// A race ties a race id to a flight id. The basketing date and the release time stay raw strings,
/// so their format is whatever the service sends.
/// </summary>
public class Race
{
    [JsonProperty("raceId")]
    public string RaceId { get; set; }

    [JsonProperty("flightId")]
    public string FlightId { get; set; }

    [JsonProperty("basketingDate")]
    public string BasketingDate { get; set; }

    [JsonProperty("releaseDateTime")]
    public string ReleaseDateTime { get; set; }

    [JsonProperty("raceStatus")]
    public string RaceStatus { get; set; }

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}

/// <summary>
/// The wrapper returned when races are requested. A missing "races" key leaves Races null rather
/// than empty.
/// </summary>
public class GetRacesResponse
{
    [JsonProperty("errorCode")]
    public string ErrorCode { get; set; }


    [JsonProperty("errorMessage")]
    public string ErrorMessage { get; set; }




    [JsonProperty("races")]
    public List<Race> Races { get; set; }


    /// <summary>
    /// Races prints as the List type name, not its items; call ToString on each Race to see its
    /// fields.
    /// </summary>
    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
