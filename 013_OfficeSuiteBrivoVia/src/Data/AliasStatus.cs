/*
 * Alias status read through LenientEnumConverter. Each member's JSON name matches its C# name,
 * including noButCanLogin.
 */
using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Conversions;

namespace OfficeSuite.BrivoVia.Data
{
    [JsonConverter(typeof(LenientEnumConverter<AliasStatus>))]
    public enum AliasStatus
    {
        [JsonStringEnumMemberName("yes")]
        yes,
        [JsonStringEnumMemberName("no")]
        no,
        [JsonStringEnumMemberName("noButCanLogin")]
        noButCanLogin,
    }
}
