/*
 * Holds one pigeon entry of a bulk link upload, sent inside PutLinkBulkRequest. Its record number
 * and band fields are all strings. ToString prints every public property by reflection.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

public class BulkPigeon
{
    
    [JsonProperty("recNum")]
    public string RecNum { get; set; }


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
