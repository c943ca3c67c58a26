using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

/// <summary>
/// Reply when a link session is opened; Fancier is the web service model, not BRADEDEX.Fancier.
/// </summary>
public class GetLinkSessionResponse
{
    [JsonProperty("errorCode")]
    public string ErrorCode { get; set; }


    [JsonProperty("errorMessage")]
    public string ErrorMessage { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }

    /// <summary>
    /// Left null when the reply has no fancier key, for example on an error.
    /// </summary>
    [JsonProperty("fancier")]
    public Fancier Fancier { get; set; }

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
