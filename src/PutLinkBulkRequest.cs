/*
 * Holds the body for linking many pigeons at once. It carries a creation time string, the club
 * system, a club id, a delta flag and the BulkPigeon list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class PutLinkBulkRequest
{
    [JsonProperty("requestCreatedAtMASDateTime")]
    public string RequestCreatedAtMASDateTime { get; set; }

    [JsonProperty("clubSystem")]
    public DeviceInfo ClubSystem { get; set; }

    /// <summary>
    /// The property name is lower case, but the JSON key is set explicitly, so it serializes as
    /// "clubId" either way.
    /// </summary>
    [JsonProperty("clubId")]
    public string clubId { get; set; }

    /// <summary>
    /// An unset bool serializes as false.
    /// </summary>
    [JsonProperty("delta")]
    public bool Delta { get; set; }


    [JsonProperty("pigeons")]
    public List<BulkPigeon> Pigeons { get; set; }


    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
