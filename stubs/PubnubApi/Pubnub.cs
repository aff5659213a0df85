// Stand-in for the PubNub SDK (PubnubApi), which no registry serves here. PubNub is an outside push-messaging
// service and is not rebuilt: this client keeps its configuration, its listeners and the channels it is asked to
// subscribe to, and writes what it does to the configured log. A subscribe succeeds as the real client's does once
// the service answers: each listener's status callback gets the subscribe operation's connected status, on a thread
// of its own; no service is reached, so no message arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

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
                if (configuration.LogVerbosity != PNLogVerbosity.NONE)
                    configuration.PubnubLog?.WriteToLog($"Subscribe: uuid {configuration.Uuid}, channels {string.Join(",", channels)}; no push service is reached");
            }

            var connected = new PNStatus { Operation = PNOperationType.PNSubscribeOperation, Category = PNStatusCategory.PNConnectedCategory, StatusCode = 200, Uuid = configuration.Uuid };
            SubscribeCallbackExt[] callbacks;
            lock (listeners)
                callbacks = listeners.OfType<SubscribeCallbackExt>().ToArray();
            foreach (SubscribeCallbackExt callback in callbacks)
                Task.Run(() => callback.StatusCallback?.Invoke(this, connected));
        }
    }
}
