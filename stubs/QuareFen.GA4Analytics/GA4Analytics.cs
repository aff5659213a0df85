// Stand-in for the GA4 analytics client QuareFen.GA4Analytics, which no registry serves here. Analytics is an
// outside service and is not rebuilt: an event is built with its parameters and timestamp, and a request joins it
// with the client, the user and the user properties, as the suite's AnalyticsClient asks; AnalyticsService takes the
// requests (held while tracking is paused or the network is down) without sending them anywhere.
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace QuareFen.GA4Analytics
{
    /// <summary>
    /// Where and how a request goes: the measurement (property) and its secret, and whether the service's debug
    /// view is asked for.
    /// </summary>
    public sealed class TransportConfig
    {
        public TransportConfig(string measurementId, string apiSecret, bool debugView)
        {
            MeasurementId = measurementId;
            ApiSecret = apiSecret;
            DebugView = debugView;
        }

        public string MeasurementId { get; }

        public string ApiSecret { get; }

        public bool DebugView { get; }
    }

    /// <summary>
    /// One analytics event: its name, its parameters and when it happened (microseconds since 1970).
    /// </summary>
    public sealed class Event
    {
        private Event(string name, IReadOnlyDictionary<string, object> parameters, long timestampMicros)
        {
            Name = name;
            Parameters = parameters;
            TimestampMicros = timestampMicros;
        }

        public string Name { get; }

        public IReadOnlyDictionary<string, object> Parameters { get; }

        public long TimestampMicros { get; }

        /// <summary>
        /// Collects the parameters; a later value of the same name replaces the earlier one, and a null value
        /// leaves the parameter out.
        /// </summary>
        public sealed class Builder
        {
            private readonly string name;
            private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

            public Builder(string name)
            {
                this.name = name;
            }

            public Builder SetParameter(string parameterName, object value)
            {
                if (value == null)
                {
                    parameters.Remove(parameterName);
                }
                else
                {
                    parameters[parameterName] = value;
                }

                return this;
            }

            public Event Build(long timestampMicros)
            {
                return new Event(name, new Dictionary<string, object>(parameters), timestampMicros);
            }
        }
    }

    /// <summary>
    /// What is sent for one event: the client (installation), the signed-in user, the user properties and the event.
    /// </summary>
    public sealed class EventRequest
    {
        private EventRequest(string clientId, string userId, IReadOnlyDictionary<string, string> userProperties, Event @event)
        {
            ClientId = clientId;
            UserId = userId;
            UserProperties = userProperties;
            Event = @event;
        }

        public string ClientId { get; }

        public string UserId { get; }

        public IReadOnlyDictionary<string, string> UserProperties { get; }

        public Event Event { get; }

        /// <summary>
        /// Makes the requests of one client and user: each event is sent with the same user properties.
        /// </summary>
        public sealed class Factory
        {
            private readonly string clientId;
            private readonly string userId;
            private readonly IReadOnlyDictionary<string, string> userProperties;

            private Factory(string clientId, string userId, IReadOnlyDictionary<string, string> userProperties)
            {
                this.clientId = clientId;
                this.userId = userId;
                this.userProperties = userProperties;
            }

            public EventRequest Build(Event @event)
            {
                return new EventRequest(clientId, userId, userProperties, @event);
            }

            /// <summary>
            /// A user property with no value is left out; an empty user id is sent as none.
            /// </summary>
            public sealed class FactoryBuilder
            {
                private readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();
                private string clientId;
                private string userId;

                public FactoryBuilder SetClientId(string value)
                {
                    clientId = value;
                    return this;
                }

                public FactoryBuilder SetUserId(string value)
                {
                    userId = string.IsNullOrEmpty(value) ? null : value;
                    return this;
                }

                public FactoryBuilder AddUserProperty(string name, string value)
                {
                    if (value != null)
                    {
                        userProperties[name] = value;
                    }

                    return this;
                }

                public Factory Build()
                {
                    return new Factory(clientId, userId, new Dictionary<string, string>(userProperties));
                }
            }
        }
    }

    /// <summary>
    /// Sends the requests to the analytics service; while tracking is paused, requests wait until it resumes.
    /// </summary>
    public interface IAnalyticsService
    {
        void SendEvent(EventRequest request, TransportConfig transportConfig);

        void PauseTracking();

        void ResumeTracking();
    }
    /// <summary>
    /// Takes the requests for the analytics service. The service is not reached: a request is kept until it would
    /// be sent (tracking on and the network up) and is then dropped.
    /// </summary>
    public sealed class AnalyticsService : IAnalyticsService
    {
        private readonly Queue<KeyValuePair<EventRequest, TransportConfig>> pending = new Queue<KeyValuePair<EventRequest, TransportConfig>>();
        private bool paused;

        /// <summary>
        /// The data directory, the logger and the network monitor are those of the real client (its offline store,
        /// its log and when to send); the stand-in keeps nothing on disk, logs nothing and asks .NET for the network.
        /// </summary>
        public AnalyticsService(string dataDirectory, object logger, object networkMonitor)
        {
        }

        public void SendEvent(EventRequest request, TransportConfig transportConfig)
        {
            lock (pending)
            {
                pending.Enqueue(new KeyValuePair<EventRequest, TransportConfig>(request, transportConfig));
                Flush();
            }
        }

        public void PauseTracking()
        {
            lock (pending)
            {
                paused = true;
            }
        }

        public void ResumeTracking()
        {
            lock (pending)
            {
                paused = false;
                Flush();
            }
        }

        private void Flush()
        {
            if (!paused && NetworkInterface.GetIsNetworkAvailable())
            {
                pending.Clear();
            }
        }
    }
}
