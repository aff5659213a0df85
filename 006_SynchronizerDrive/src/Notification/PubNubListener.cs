/*
 * Receives notifications over one PubNub channel and passes the message text to the shared
 * handling in the base class. The constructor builds the client, attaches one callback object and
 * subscribes straight away, so connection and status reporting start at construction. Start and
 * Stop only toggle a flag that decides whether received messages are processed. Repeated Start or
 * Stop calls return quietly. Status callbacks for subscribe and unsubscribe operations drive
 * IsConnected.
 */
using System;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;
using PubnubApi;

namespace Synchronizer.Drive.Notification
{
    public class PubNubListener : MSCNotificationListener
    {
        private readonly ILogger logger;
        private readonly string chanel;
        private readonly SubscribeCallbackExt listener;
        private readonly Pubnub pubnub;

        private bool disposed;

        /// <summary>
        /// Volatile because the message callback reads it, possibly on a PubNub thread, while Start
        /// and Stop write it from the caller's thread.
        /// </summary>
        private volatile bool started;

        public PubNubListener(IPubNubConfiguration config, ILogger logger, IPubnubLog pubNubLog)
            : base(logger)
        {
            this.logger = logger;

            // With the linear reconnection policy the client retries by itself after a drop, and
            // success then arrives as PNReconnectedCategory in StatusCallback. BODY verbosity
            // sends message bodies to the given log.
            var settings = new PNConfiguration
            {
                SubscribeKey = config.SubscribeKey,
                Uuid = config.Uuid,
                LogVerbosity = PNLogVerbosity.BODY,
                ReconnectionPolicy = PNReconnectionPolicy.LINEAR,
                PubnubLog = pubNubLog
            };

            this.chanel = config.GetChanel();

            // The three callbacks handle messages, presence events and statuses; presence events
            // are ignored.
            this.listener = new SubscribeCallbackExt(
                (pubnubObj, messageResult) =>
                {
                    // Messages that arrive before Start or after Stop are dropped, not queued.
                    if (messageResult != null && this.started)
                    {
                        var message = messageResult.Message.ToString();

                        this.ProcessMessage(message);
                    }
                },
                (pubnubObj, presencResult) =>
                {
                },
                (pubnubObj, statusResult) => { this.StatusCallback(pubnubObj, statusResult); }
            );

            this.pubnub = new Pubnub(settings);
            this.pubnub.AddListener(this.listener);
            this.pubnub.Subscribe<string>().Channels(new[] { this.chanel }).Execute();
        }

        public override void Start() 
        {
            if (this.started)
            {
                return;
            }

            this.started = true;
        }

        public override void Stop() 
        {
            if (!this.started)
            {
                return;
            }
            
            this.started = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Stop returns at once when the listener was never started, so disposing an
                    // unstarted listener does not throw.
                    this.Stop();
                }

                this.disposed = true;
                base.Dispose(disposing);
            }
        }

        private void StatusCallback(Pubnub pubnub, PNStatus status)
        {
            this.logger.LogInfo($"PubNub status callback | Operation: {status.Operation}, Category: {status.Category}, Error:{status.Error}, Error Information:{status.ErrorData?.Information}, Status Code:{status.StatusCode}, Origin:{status.Origin}, Uuid:{status.Uuid}");

            // Only subscribe and unsubscribe statuses change the state; other operations are only
            // logged above. Connected and Reconnected set it true, but only when the status
            // carries no error. Disconnected, unexpected disconnect and network issues set it
            // false. Other categories leave it unchanged.
            switch (status.Operation)
            {
                case PNOperationType.PNSubscribeOperation:
                case PNOperationType.PNUnsubscribeOperation:
                    switch (status.Category)
                    {
                        case PNStatusCategory.PNConnectedCategory:
                            if (!status.Error)
                            {
                                this.logger.LogInfo("PubNub connection status changing to: Connected");
                                this.IsConnected = true;
                            }

                            break;
                        case PNStatusCategory.PNReconnectedCategory:
                            if (!status.Error)
                            {
                                this.logger.LogInfo("PubNub connection status changing to: Connected");
                                this.IsConnected = true;
                            }

                            break;
                        case PNStatusCategory.PNDisconnectedCategory:
                            this.logger.LogInfo("PubNub connection status changing to: Disconnected");
                            this.IsConnected = false;
                            break;

                        case PNStatusCategory.PNUnexpectedDisconnectCategory:
                            this.IsConnected = false;
                            break;

                        case PNStatusCategory.PNNetworkIssuesCategory:
                            this.logger.LogInfo("PubNub connection status changing to: Disconnected");
                            this.IsConnected = false;
                            break;
                    }

                    break;
            }
        }
    }
}
