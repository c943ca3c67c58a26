using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Names a device and nests its version details, and is used as clubSystem and loftClock in the
/// request classes.
/// </summary>
public class DeviceInfo
{
    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Read from a nested JSON object under "versionRec"; it stays null if the key is absent.
    /// </summary>
    [JsonProperty("versionRec")]
    public VersionRec VersionRec { get; set; }
    /// <summary>
    /// The nested VersionRec prints through its own override, giving for example "{ Name: a,
    /// VersionRec: { Type: b, Vendor: c, SWVersion: d } }".
    /// </summary>
    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }

}

/// <summary>
/// Holds the type, vendor and software version of a device, each kept as an unparsed string.
/// </summary>
public class VersionRec
{
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("vendor")]
    public string Vendor { get; set; }

    [JsonProperty("swVersion")]
    public string SWVersion { get; set; }
    public override string ToString()
    {
        PropertyInfo[] properties = this.GetType().GetProperties();
        var properties_string = string.Join(", ", properties.Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(this))));
        return "{ " + properties_string + " }";
    }
}
