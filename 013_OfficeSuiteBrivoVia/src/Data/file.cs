/*
 * Declares the JSON-facing enums and string constants for files, sharing, sorting, recent lists
 * and conversion status, plus a mapper from the service's share-access strings. Most enums use the
 * standard string converter, where an unlisted name fails deserialization. ResultCode uses the
 * lenient converter and reads a non-string token as Success.
 */
using System;
using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Conversions;

namespace OfficeSuite.BrivoVia.Data;

public static class SpecialSymbols
{
    public const char DirPostfix = '/';
}

[Serializable]
[JsonConverter(typeof(LenientEnumConverter<ResultCode>))]
public enum ResultCode
{
    [JsonStringEnumMemberName("success")]
    Success,
    [JsonStringEnumMemberName("mismatchingTimestamp")]
    MismatchingTimestamp,
}

[JsonConverter(typeof(JsonStringEnumConverter<ResolveConflicts>))]
public enum ResolveConflicts
{
    [JsonStringEnumMemberName("overrideConflictingFiles")]
    OverrideConflictingFiles,
    [JsonStringEnumMemberName("failOnConflictingFiles")]
    FailOnConflictingFiles,
    [JsonStringEnumMemberName("renameConflictingFiles")]
    RenameConflictingFiles,
    [JsonStringEnumMemberName("skipConflictingFiles")]
    SkipConflictingFiles,
    [JsonStringEnumMemberName("skipConflictingFilesOrFolders")]
    SkipConflictingFilesOrFolders,
    [JsonStringEnumMemberName("failOnConflictingFilesOrFolders")]
    FailOnConflictingFilesOrFolders,
    [JsonStringEnumMemberName("revisionIsGenerated")]
    RevisionIsGenerated,
}

[JsonConverter(typeof(JsonStringEnumConverter<ShareAccess>))]
public enum ShareAccess
{
    [JsonStringEnumMemberName("none")]
    None,
    [JsonStringEnumMemberName("read")]
    Read,
    [JsonStringEnumMemberName("write")]
    Write,
}

[JsonConverter(typeof(JsonStringEnumConverter<SortDirection>))]
public enum SortDirection
{
    [JsonStringEnumMemberName("asc")]
    Asc,
    [JsonStringEnumMemberName("desc")]
    Desc,
    /// <summary>
    /// Alias with the same numeric value as Desc, so Descending and Desc are one value and compare
    /// equal.
    /// </summary>
    Descending = Desc,
}

[JsonConverter(typeof(JsonStringEnumConverter<SortNames>))]
public enum SortNames
{
    [JsonStringEnumMemberName("name")]
    Name,
    [JsonStringEnumMemberName("extension")]
    Extension,
    [JsonStringEnumMemberName("created")]
    Created,
    [JsonStringEnumMemberName("modified")]
    Modified,
    /// <summary>
    /// Alias of Modified in the same way, with no JSON name attribute of its own.
    /// </summary>
    DateModified = Modified,
    [JsonStringEnumMemberName("contentType")]
    ContentType,
    [JsonStringEnumMemberName("size")]
    Size,
    [JsonStringEnumMemberName("favorite")]
    Favorite,
}

/// <summary>
/// Plain string constants rather than an enum, so callers pass these values directly as strings.
/// </summary>
public static class RecentType
{
    public const string Created = "created";
    public const string Opened = "opened";
    public const string Modified = "modified";
}

/// <summary>
/// Unlike FileTranslateStatus, it has no zero UnknownEnumValue, so default(FileConvertStatus) is
/// AwaitingSourceFile. Its converter also takes "started" where the translation status has
/// "created".
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<FileConvertStatus>))]
public enum FileConvertStatus
{
    [JsonStringEnumMemberName("awaitingSourceFile")]
    AwaitingSourceFile,
    [JsonStringEnumMemberName("started")]
    Started,
    [JsonStringEnumMemberName("working")]
    Working,
    [JsonStringEnumMemberName("finished")]
    Finished,
    [JsonStringEnumMemberName("error")]
    Error
}

/// <summary>
/// Reads a share access under the name that the account service gives it ("none", "read" or
/// "write"); any other name gives no access.
/// </summary>
public static class ShareAccessFactory
{
    /// <summary>
    /// Matching is exact and case-sensitive: "Read" or null give None, and "none" reaches None only
    /// through the discard arm.
    /// </summary>
    public static ShareAccess FromBrivoViaString(string value) => value switch
    {
        "read" => ShareAccess.Read,
        "write" => ShareAccess.Write,
        _ => ShareAccess.None,
    };
}
