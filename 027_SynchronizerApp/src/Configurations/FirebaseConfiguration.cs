/*
 * Gives the GCM client the configured FCM sender id as its authorized entity, assuming it is set.
 */
using Firebase.Cloud.Messaging.Components.GcmDriver;
using MiraLor;

namespace SynchronizerApp.Configurations
{
    public class FirebaseConfiguration : IGCMClientConfiguration
    {
        public string AuthorizedEntity => AppConfiguration.FcmSenderId!;
    }
}
