/*
 * Holds an account's identity and cloud values, mapped from snake_case JSON keys by
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings;

public class UserConfig
{
    /// <summary>
    /// Serialized keys come from these attributes, not from the property names.
    /// </summary>
    [JsonProperty("account_id")]
    public string oid { get; set; }

    [JsonProperty("account_upn")]
    public string upn { get; set; }

    [JsonProperty("account_tenant_id")]
    public string tenantId { get; set; }

    [JsonProperty("cloud")]
    public string cloud { get; set; }

}
