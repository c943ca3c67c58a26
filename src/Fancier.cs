using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

/// <summary>
/// Web service fancier; the BRADEDEX namespace has a different class with the same name.
/// </summary>
public class Fancier
{
    [JsonProperty("license")]
    public string License { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("address")]
    public string Address { get; set; }
    [JsonProperty("zipCode")]
    public string ZipCode { get; set; }
    [JsonProperty("city")]
    public string City { get; set; }
    /// <summary>
    /// The JSON key is fancierStatus; a reply without it leaves Status null.
    /// </summary>
    [JsonProperty("fancierStatus")]
    public string Status { get; set; }
    /// <summary>
    /// Starts as a zeroed Location, so a reply without one never leaves a null here.
    /// </summary>
    [JsonProperty("location")]
    public Location location { get;set; } = new Location();

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}

/// <summary>
/// Defaults match strangeLocationFormat: degrees:minutes:seconds with a comma decimal, zero when
/// unset.
/// </summary>
public class Location
{
    [JsonProperty("latitude")]
    public string Latitude { get; set; } = "00:00:00,0";
    [JsonProperty("longitude")]
    public string Longitude { get; set; } = "00:00:00,0";

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
