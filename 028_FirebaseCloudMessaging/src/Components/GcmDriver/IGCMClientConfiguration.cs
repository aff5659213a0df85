namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
    /// <summary>
    /// IGCMClientConfiguration interface definition
    /// </summary>
    public interface IGCMClientConfiguration
    {
        /// <summary>
        /// Sender identity that the FCM subscription is authorised for.
        /// </summary>
        string AuthorizedEntity { get; }
    }
}
