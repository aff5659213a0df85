/*
 * The message group of a promotion, read by the lenient converter, so a non-string JSON value
 * reads as Promo, the zero member.
 */
using System;
using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Conversions;

namespace OfficeSuite.BrivoVia.Data.Promotions;

[Serializable]
[JsonConverter(typeof(LenientEnumConverter<MessageGroup>))]
public enum MessageGroup
{
    [JsonStringEnumMemberName("promo")]
    Promo,
    
    [JsonStringEnumMemberName("engage")]
    Engage
}
