/*
 * Holds four integer category values. A key missing from the JSON leaves its property at 0.
 * ToString prints all four by reflection.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;

public class Position
{
    [JsonProperty("cat1")]
    public int Cat1 { get; set; }

    [JsonProperty("cat2")]
    public int Cat2 { get; set; }

    [JsonProperty("cat3")]
    public int Cat3 { get; set; }

    [JsonProperty("cat4")]
    public int Cat4 { get; set; }

    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
