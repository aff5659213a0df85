// Stand-in for the PubNub SDK (PubnubApi), which no registry serves here. PubNub is an outside push-messaging
// service and is not rebuilt: this client keeps its configuration, its listeners and the channels it is asked to
// subscribe to, and writes what it does to the configured log. A subscribe long-polls the service's subscribe call at
// the PubNubOrigin address of the program's settings (the account service's stand-in serves it, publishing each
// change of its drive), on a thread of its own: once the service answers, each listener's status callback gets the
// subscribe operation's connected status, and each message published after it reaches the message callbacks; while
// the service can't be reached, the status is network issues, and a second later it asks again (reconnected).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PubnubApi
{
    public enum PNLogVerbosity
    {
        NONE,
        BODY
    }

    public enum PNReconnectionPolicy
    {
        NONE,
        LINEAR
    }

    public enum PNOperationType
    {
        PNSubscribeOperation,
        PNUnsubscribeOperation
    }

    public enum PNStatusCategory
    {
        PNConnectedCategory,
        PNReconnectedCategory,
        PNDisconnectedCategory,
        PNUnexpectedDisconnectCategory,
        PNNetworkIssuesCategory
    }

    /// <summary>
    /// Receives the client's log text.
    /// </summary>
    public interface IPubnubLog
    {
        void WriteToLog(string logText);
    }

    public class PNConfiguration
    {
        public string SubscribeKey { get; set; }

        public string Uuid { get; set; }

        public PNLogVerbosity LogVerbosity { get; set; }

        public PNReconnectionPolicy ReconnectionPolicy { get; set; }

        public IPubnubLog PubnubLog { get; set; }
    }

    public class PNErrorData
    {
        public string Information { get; set; }
    }

    /// <summary>
    /// A change of the subscription's state.
    /// </summary>
    public class PNStatus
    {
        public PNOperationType Operation { get; set; }

        public PNStatusCategory Category { get; set; }

        public bool Error { get; set; }

        public PNErrorData ErrorData { get; set; }

        public int StatusCode { get; set; }

        public string Origin { get; set; }

        public string Uuid { get; set; }
    }

    /// <summary>
    /// A message published on a subscribed channel.
    /// </summary>
    public class PNMessageResult<T>
    {
        public T Message { get; set; }
    }

    public class PNPresenceEventResult
    {
    }

    /// <summary>
    /// A listener of the client's subscriptions.
    /// </summary>
    public abstract class SubscribeCallback
    {
    }

    /// <summary>
    /// A listener made of three callbacks: messages, presence events and status changes.
    /// </summary>
    public class SubscribeCallbackExt : SubscribeCallback
    {
        public SubscribeCallbackExt(
            Action<Pubnub, PNMessageResult<object>> messageCallback,
            Action<Pubnub, PNPresenceEventResult> presenceCallback,
            Action<Pubnub, PNStatus> statusCallback)
        {
            MessageCallback = messageCallback;
            PresenceCallback = presenceCallback;
            StatusCallback = statusCallback;
        }

        internal Action<Pubnub, PNMessageResult<object>> MessageCallback { get; }

        internal Action<Pubnub, PNPresenceEventResult> PresenceCallback { get; }

        internal Action<Pubnub, PNStatus> StatusCallback { get; }
    }

    /// <summary>
    /// A subscription request: the channels to listen on, sent by Execute.
    /// </summary>
    public class SubscribeOperation<T>
    {
        private readonly Pubnub pubnub;
        private string[] channels = new string[0];

        internal SubscribeOperation(Pubnub pubnub)
        {
            this.pubnub = pubnub;
        }

        public SubscribeOperation<T> Channels(string[] channels)
        {
            this.channels = channels ?? new string[0];
            return this;
        }

        public void Execute() => pubnub.AddChannels(channels);
    }

    public class Pubnub
    {
        private readonly PNConfiguration configuration;
        private readonly List<SubscribeCallback> listeners = new List<SubscribeCallback>();
        private readonly HashSet<string> channels = new HashSet<string>();
        private Thread subscription;

        public Pubnub(PNConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public bool AddListener(SubscribeCallback listener)
        {
            lock (listeners)
            {
                if (listener == null || listeners.Contains(listener))
                    return false;
                listeners.Add(listener);
                return true;
            }
        }

        public SubscribeOperation<T> Subscribe<T>() => new SubscribeOperation<T>(this);

        internal void AddChannels(IEnumerable<string> added)
        {
            lock (channels)
            {
                channels.UnionWith(added.Where(c => !string.IsNullOrEmpty(c)));
                Log($"Subscribe: uuid {configuration.Uuid}, channels {string.Join(",", channels)}");
                if (subscription == null)
                {
                    subscription = new Thread(Subscribe) { IsBackground = true };
                    subscription.Start();
                }
            }
        }

        /// <summary>
        /// Asks the service for the messages after the last time token, each answer as soon as there are any.
        /// </summary>
        private void Subscribe()
        {
            string timetoken = null;
            PNStatusCategory? state = null;
            using (var client = new WebClient())
            {
                while (true)
                {
                    string address;
                    lock (channels)
                        address = $"{ConfigurationManager.AppSettings["PubNubOrigin"]?.TrimEnd('/')}/v2/subscribe/{configuration.SubscribeKey}/{string.Join(",", channels)}/0?uuid={configuration.Uuid}"
                            + (timetoken == null ? string.Empty : "&tt=" + timetoken);
                    try
                    {
                        JObject answer = JObject.Parse(client.DownloadString(address));
                        if (state != PNStatusCategory.PNConnectedCategory)
                        {
                            Notify(callback => callback.StatusCallback?.Invoke(this, Status(state == null ? PNStatusCategory.PNConnectedCategory : PNStatusCategory.PNReconnectedCategory)));
                            state = PNStatusCategory.PNConnectedCategory;
                        }

                        timetoken = (string)answer["t"];
                        foreach (JToken message in answer["m"])
                        {
                            Log("Message: " + message.ToString(Newtonsoft.Json.Formatting.None));
                            Notify(callback => callback.MessageCallback?.Invoke(this, new PNMessageResult<object> { Message = message }));
                        }
                    }
                    catch (Exception e)
                    {
                        Log($"Subscribe at {address} failed: {e.Message}");
                        if (state != PNStatusCategory.PNNetworkIssuesCategory)
                            Notify(callback => callback.StatusCallback?.Invoke(this, Status(PNStatusCategory.PNNetworkIssuesCategory)));
                        state = PNStatusCategory.PNNetworkIssuesCategory;
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        private PNStatus Status(PNStatusCategory category) => new PNStatus
        {
            Operation = PNOperationType.PNSubscribeOperation,
            Category = category,
            Error = category == PNStatusCategory.PNNetworkIssuesCategory,
            StatusCode = category == PNStatusCategory.PNNetworkIssuesCategory ? 0 : 200,
            Uuid = configuration.Uuid,
        };

        private void Notify(Action<SubscribeCallbackExt> call)
        {
            SubscribeCallbackExt[] callbacks;
            lock (listeners)
                callbacks = listeners.OfType<SubscribeCallbackExt>().ToArray();
            foreach (SubscribeCallbackExt callback in callbacks)
                call(callback);
        }

        private void Log(string text)
        {
            if (configuration.LogVerbosity != PNLogVerbosity.NONE)
                configuration.PubnubLog?.WriteToLog(text);
        }
    }
}
