/*
 * Sends usage events to the same service as the other BrivoViaApiBase clients; ReportDAUEvent is
 * its only public entry and sends one named event. ReportEvent serializes the event, wraps it in a
 * one-element JSON array under events, adds nozip true, and posts it as events/log-events through
 * CallApi without credentials.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MiraLor.BrivoVia
{
    internal class MelroNix : BrivoViaApiBase
    {
        public MelroNix(string appId, string deviceId, string apiUrl, string apiLang)
            : base(appId, deviceId, apiUrl, apiLang)
        {}

        public Task ReportDAUEvent(CancellationToken cancelationToken)
        {
            return ReportEvent("DAU-office-windows", cancelationToken);
        }

        private Task ReportEvent(string eventName, CancellationToken cancelationToken)
        {
            var ev = new Event { Name = eventName, Payload = new object(), Time = NowInJavaUTC() };
            var parameters = new System.Collections.Specialized.NameValueCollection(2);
            parameters["events"] = "[" + Stringify(ev) + "]";
            parameters["nozip"] = "true";
            parameters = CreateUploadData("events", "log-events", parameters);
            return CallApi(parameters, cancelationToken);
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC; one second after the epoch gives 1000.
        /// </summary>
        private long NowInJavaUTC()
        {
            return (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        private struct Event
        {
            [JsonProperty(PropertyName = "name")]
            public string Name;
            [JsonProperty(PropertyName = "payload")]
            public object Payload;
            [JsonProperty(PropertyName = "date")]
            public long Time;
        }
    }
}
