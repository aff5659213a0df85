/*
 * Filter for listing directories, files or both, serialized as strings.
 */
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
    [JsonConverter(typeof(JsonStringEnumConverter<DirsOrFiles>))]
    public enum DirsOrFiles
    {
        [JsonStringEnumMemberName("dirsOnly")]
        DirsOnly,
        [JsonStringEnumMemberName("filesOnly")]
        FilesOnly,
        /// <summary>
        /// Files shares the value of FilesOnly, so the two cannot be told apart once assigned.
        /// </summary>
        Files = FilesOnly,
        [JsonStringEnumMemberName("both")]
        Both
    }
}
