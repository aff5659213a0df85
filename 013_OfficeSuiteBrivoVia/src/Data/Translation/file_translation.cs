/*
 * Status of a file translation and the kind of text to translate. The status uses the strict
 * converter and has a zero UnknownEnumValue, while the text type uses the standard converter.
 */
using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Conversions;

namespace OfficeSuite.BrivoVia.Data.Translation;

[JsonConverter(typeof(SafeStringEnumConverter<FileTranslateStatus>))]
public enum FileTranslateStatus
{
    UnknownEnumValue = 0,
    
    [JsonStringEnumMemberName("awaitingSourceFile")]
    AwaitingSourceFile,
    [JsonStringEnumMemberName("created")]
    Created,
    [JsonStringEnumMemberName("working")]
    Working,
    [JsonStringEnumMemberName("finished")] 
    Finished,
    [JsonStringEnumMemberName("error")]
    Error
}

/// <summary>
/// With the standard converter, a string other than "TEXT" or "HTML" fails deserialization.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<TranslateTextType>))]
public enum TranslateTextType
{
    [JsonStringEnumMemberName("TEXT")]
    TEXT,
    [JsonStringEnumMemberName("HTML")]
    HTML
}
