using Newtonsoft.Json;

namespace Firebase.Cloud.Messaging.Fcm
{
    /// <summary>
    /// The FCM token of a subscription and the receiver's keys that go with it.
    /// </summary>
    public class FcmRegistration
    {
        public FcmRegistration(string token, byte[] privateKey, byte[] authenticationSecret)
        {
            Token = token;
            PrivateKey = privateKey;
            AuthenticationSecret = authenticationSecret;
        }

        public string Token { get; }

        public byte[] PrivateKey { get; }

        public byte[] AuthenticationSecret { get; }
    }

    /// <summary>
    /// The subscribe call's JSON answer.
    /// </summary>
    internal class FcmResponce
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
