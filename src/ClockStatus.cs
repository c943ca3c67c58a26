using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// Clock status of a strike-off; sent by name, as the service's JSON keys are camel-cased.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ClockStatus
{
    hasNtp,
    noNtp
}
