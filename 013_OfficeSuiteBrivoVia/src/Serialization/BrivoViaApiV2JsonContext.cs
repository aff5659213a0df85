namespace OfficeSuite.BrivoVia.Serialization
{
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::OfficeSuite.BrivoVia.Data.InAppEventReport))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::OfficeSuite.BrivoVia.Data.Errors.ApiErrorResponse))]
    public partial class BrivoViaApiV2JsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
