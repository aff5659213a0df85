/*
 * Strategies for a name conflict at a destination, as accepted by MoveToAdvanced and CopyNow. JSON
 * uses the camel-case names; for example, FailIfExists is written as "failIfExists".
 */
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
    [JsonConverter(typeof(JsonStringEnumConverter<DeduplicateStrategy>))]
    public enum DeduplicateStrategy
    {
        /// <summary>
        /// Fail has the value 0, which is this enum's default, so an unset field of this type means
        /// Fail.
        /// </summary>
        [JsonStringEnumMemberName("fail")]
        Fail,
        [JsonStringEnumMemberName("override")]
        Override,
        [JsonStringEnumMemberName("duplicate")]
        Duplicate,
        [JsonStringEnumMemberName("failIfExists")]
        FailIfExists,
        [JsonStringEnumMemberName("renameFile")]
        RenameFile,
        [JsonStringEnumMemberName("rename")]
        Rename,
        [JsonStringEnumMemberName("mergeAlways")]
        MergeAlways,
        [JsonStringEnumMemberName("refuseAlways")]
        RefuseAlways,
        [JsonStringEnumMemberName("askUser")]
        AskUser,
        [JsonStringEnumMemberName("grabServerFile")]
        GrabServerFile,
        [JsonStringEnumMemberName("automatic")]
        Automatic,
        [JsonStringEnumMemberName("never")]
        Never
    }
}
