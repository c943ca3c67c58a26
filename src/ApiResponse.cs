/*
 * Holds a reply with an integer error code, a message, a session id and an untyped pigeon list.
 * ToString prints every public property by reflection as "{ Name: value, ... }".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class ApiResponse
{
    [JsonProperty("errorCode")]
    public int ErrorCode { get; set; }

    [JsonProperty("errorMessage")]
    public string ErrorMessage { get; set; }

    [JsonProperty("sessionId")]
    public string SessionId { get; set; }


    /// <summary>
    /// Items stay untyped, so each is whatever Newtonsoft.Json builds for that JSON value.
    /// </summary>
    [JsonProperty("pigeons")]
    public List<object> Pigeons { get; set; }

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
