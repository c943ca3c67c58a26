using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Holds one pigeon's arrival in a strike-off. Numeric fields default to 0 when not set.
/// </summary>
public class StrikeOffPigeon
{
    /// <summary>
    /// Defaults to the four-letter text "null", so the JSON carries that string, not a JSON null.
    /// </summary>
    [JsonProperty("secretCode")]
    public string SecretCode { get; set; } = "null";

    [JsonProperty("stat")]
    public int Stat { get; set; }

    [JsonProperty("elBand")]
    public string ElBand { get; set; }

    [JsonProperty("recNum")]
    public int RecNum { get; set; }


    [JsonProperty("fedBand")]
    public string FedBand { get; set; }

    /// <summary>
    /// The property is named DateTime but maps to the "dateTimeArrival" key, which differs from
    /// Pigeon's "dateTime".
    /// </summary>
    [JsonProperty("dateTimeArrival")]
    public string DateTime { get; set; }

    [JsonProperty("evaluation")]
    public int Evaluation { get; set; }

    [JsonProperty("seqNum")]
    public int SeqNum { get; set; }


    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
