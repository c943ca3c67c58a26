/*
 * Holds the body that links a single pigeon by band ids and uid, with a creation time.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

public class PutLinkRequest
{
    /// <summary>
    /// An int here, while the replies carry recNum as a string.
    /// </summary>
    [JsonProperty("recNum")]
    public int RecNum { get; set; }

    [JsonProperty("requestCreatedAtMASDateTime")]
    public string RequestCreatedAtMASDateTime { get; set; }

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
