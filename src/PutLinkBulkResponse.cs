/*
 * Holds one result of a bulk link. The record number matches a BulkPigeon's recNum, and each comes
 * with its own error code and message.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

public class PutLinkBulkResponse
{

    [JsonProperty("recNum")]
    public string RecNum { get; set; }


    [JsonProperty("errorCode")]
    public string ErrorCode { get; set; }


    [JsonProperty("errorMessage")]
    public string ErrorMessage { get; set; }

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
