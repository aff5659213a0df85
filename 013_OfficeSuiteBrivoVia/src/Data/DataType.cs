/*
 * Data category enum serialized through JsonStringEnumConverter as lowercase strings; for example,
 * Thumb is written as "thumb".
 */
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
    [JsonConverter(typeof(JsonStringEnumConverter<DataType>))]
    public enum DataType
    {
        [JsonStringEnumMemberName("file")]
        File,
        [JsonStringEnumMemberName("thumb")]
        Thumb,
        [JsonStringEnumMemberName("clouds")]
        Clouds,
        [JsonStringEnumMemberName("office")]
        Office
    }
}
