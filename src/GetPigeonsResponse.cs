/*
 * Holds a reply with a string error code and message plus typed Pigeon items. Here the error code
 * is a string, while ApiResponse reads it as an int.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class GetPigeonsResponse
{
    [JsonProperty("errorCode")]
    public string ErrorCode { get; set; }


    [JsonProperty("errorMessage")]
    public string ErrorMessage { get; set; }




    /// <summary>
    /// Each item is deserialized into Pigeon by its JsonProperty keys. In ToString the list prints
    /// only its type name.
    /// </summary>
    [JsonProperty("pigeons")]
    public List<Pigeon> Pigeons { get; set; }


    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
