namespace Firebase.Cloud.Messaging.Register
{
    /// <summary>
    /// The Firebase web app that FcmRegister registers this device with.
    /// </summary>
    public class RegisterToFcmConfig
    {
        public RegisterToFcmConfig(string apiKey, string appId, string projectId)
        {
            ApiKey = apiKey;
            AppId = appId;
            ProjectId = projectId;
        }

        public string ApiKey { get; }

        public string AppId { get; }

        public string ProjectId { get; }
    }
}
