using Newtonsoft.Json;

namespace Firebase.Cloud.Messaging.Fcm.Data
{
    /// <summary>
    /// The request and answer bodies of the Firebase installations and registrations calls that
    /// FcmApis makes.
    /// </summary>
    internal class Heartbeat
    {
        [JsonProperty("heartbeats")]
        public object[] Heartbeats { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }
    }

    internal class InstallationsRequestBody
    {
        [JsonProperty("appId")]
        public string AppId { get; set; }

        [JsonProperty("authVersion")]
        public string AuthVersion { get; set; }

        [JsonProperty("fid")]
        public string Fid { get; set; }

        [JsonProperty("sdkVersion")]
        public string SdkVersion { get; set; }
    }

    internal class InstallationsResponseData
    {
        [JsonProperty("fid")]
        public string Fid { get; set; }

        [JsonProperty("authToken")]
        public InstallationsAuthToken AuthToken { get; set; }
    }

    internal class InstallationsAuthToken
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }

    internal class RegistrationsRequestBody
    {
        [JsonProperty("web")]
        public WebDetails Web { get; set; }
    }

    internal class WebDetails
    {
        [JsonProperty("auth")]
        public string Auth { get; set; }

        [JsonProperty("endpoint")]
        public string Endpoint { get; set; }

        [JsonProperty("p256dh")]
        public string P256dh { get; set; }
    }

    internal class RegistrationResponceData
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
