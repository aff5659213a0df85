using System;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.EventArguments;
using Newtonsoft.Json;
using QuareFen.Firebase.Listener.EventArguments;
using Synchronizer.Drive.Notification;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace QuareFen.Firebase.Listener
{
    /// <summary>
    /// Receives the updater's push messages through a GCM client and raises SubscriptionChanged for
    /// each subscription message; the envelope is the synchroniser's (a data entry of a type and a
    /// JSON payload).
    /// </summary>
    public class FirebaseListener : IBrivoViaNotificationListener
    {
        public const string SubscriptionType = "subscription";

        private readonly GCMClient gcmClient;
        private readonly SequencedTaskRunner taskRunner;
        private readonly ILogger logger;

        public FirebaseListener(GCMClient gcmClient, SequencedTaskRunner taskRunner, ILogger logger)
        {
            this.gcmClient = gcmClient;
            this.taskRunner = taskRunner;
            this.logger = logger;

            this.gcmClient.MessageReceived += this.GcmClientMessageReceived;
        }

        public event EventHandler<BrivoViaSubscriptionEventArgs> SubscriptionChanged;

        /// <summary>
        /// The client starts on the sequenced runner, as the synchroniser's listener starts it.
        /// </summary>
        public void Start()
        {
            this.taskRunner.Post(() => this.gcmClient.Start());
        }

        public void Stop()
        {
            this.taskRunner.Post(() => this.gcmClient.Stop());
        }

        /// <summary>
        /// Messages of other types are ignored; a malformed one is logged and dropped.
        /// </summary>
        internal void ProcessMessage(string json)
        {
            try
            {
                var message = JsonConvert.DeserializeObject<PushMessage>(json);
                if (message?.Data?.Type != SubscriptionType)
                {
                    return;
                }

                var payload = JsonConvert.DeserializeObject<SubscriptionPayload>(message.Data.Payload);
                this.SubscriptionChanged?.Invoke(this, new BrivoViaSubscriptionEventArgs(payload.Change, payload.AccountId));
            }
            catch (Exception e)
            {
                this.logger.LogError(e);
            }
        }

        private void GcmClientMessageReceived(object sender, MessageEventArgs e)
        {
            this.ProcessMessage(e.Message);
        }

        private class SubscriptionPayload
        {
            [JsonProperty(PropertyName = "change")]
            public string Change { get; set; }

            [JsonProperty(PropertyName = "accountId")]
            public string AccountId { get; set; }
        }
    }
}
