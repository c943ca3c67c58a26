using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

/// <summary>
/// Holds the reply to a single link: a session id, the record number echoed as a string, and an
/// error code and message.
/// </summary>
public class PutLinkResponse
{
    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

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
