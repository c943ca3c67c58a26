/*
 * Holds a pigeon record tied to a fancier licence, with band ids and a time as strings. ToString
 * prints all properties by reflection.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Represent a pigeon.
/// </summary>
public class Pigeon
{
    [JsonProperty("fancierLicense")]
    public string FancierLicense { get; set; }

    /// <summary>
    /// Inside this class the name DateTime means this string property, so System.DateTime must be
    /// written in full here.
    /// </summary>
    [JsonProperty("dateTime")]
    public string DateTime { get; set; }

    [JsonProperty("fedBand")]
    public string FedBand { get; set; }

    [JsonProperty("elBand")]
    public string ElBand { get; set; }

    [JsonProperty("uid")]
    public string Uid { get; set; }

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
