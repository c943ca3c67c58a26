/*
 * Holds a reply listing clubs as untyped JSON items. ToString prints the property by reflection,
 * but a List shows only its type name, not its items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class GetClubsResponse
{
    [JsonProperty("clubs")]
    public List<object> Clubs { get; set; }


    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
