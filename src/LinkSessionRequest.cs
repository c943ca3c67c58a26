/*
 * Holds the body that asks to link a club system to a fancier licence within a club.
 */
using Newtonsoft.Json;

public class LinkSessionRequest
{
    [JsonProperty("clubSystem")]
    public DeviceInfo ClubSystem { get; set; }

    [JsonProperty("clubId")]
    public string ClubId { get; set; }

    [JsonProperty("fancierLicense")]
    public string FancierLicense { get; set; } 
}
