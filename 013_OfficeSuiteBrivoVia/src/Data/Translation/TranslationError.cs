/*
 * Translation error codes, read and written as the camel-case names in the attributes by the
 * strict converter, which throws on non-string tokens.
 */
using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Conversions;

namespace OfficeSuite.BrivoVia.Data.Translation;

[JsonConverter(typeof(SafeStringEnumConverter<TranslationError>))]
public enum TranslationError
{
    /// <summary>
    /// This zero member has no JSON name and is default(TranslationError).
    /// </summary>
    UnknownEnumValue = 0,  
    [JsonStringEnumMemberName("rateExceeded")]
    RateExceeded,          
    [JsonStringEnumMemberName("outOfTokens")]
    OutOfTokens,              
    [JsonStringEnumMemberName("fairUsageQuotaExceeded")]
    FairUsageQuotaExceeded,           
    [JsonStringEnumMemberName("inputIsToBig")]
    InputIsToBig,           
    [JsonStringEnumMemberName("engineError")]
    EngineError,            
    [JsonStringEnumMemberName("unknown")]
    Unknown
}
