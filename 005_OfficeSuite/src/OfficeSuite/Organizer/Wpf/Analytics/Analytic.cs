/*
 * Captures one analytics event as a name plus parameters and hands both to a tracker in a single
 * call. The constructor turns the name/value pairs into a dictionary, and TrySend reports success
 * as a bool.
 */
using System.Collections.Generic;
using System.Linq;
using MiraLor.Utils.Analytics;

namespace OfficeSuite.Organizer.Wpf.Analytics
{
    public class Analytic
    {
        public Analytic(string eventName, params (string, object)[] eventParameters)
        {
            EventName = eventName;
            // Duplicate parameter names make ToDictionary throw here, at construction time.
            EventParameters = eventParameters.ToDictionary(x => x.Item1, x => x.Item2);
        }

        public string EventName { get; }
        public Dictionary<string, object> EventParameters { get; }

        /// <summary>Sends the event; false instead of an exception, so a reporting failure never stops its caller.</summary>
        public bool TrySend(IAnalyticsTracker analyticsTracker)
        {
            try
            {
                analyticsTracker.TrackEvent(EventName, EventParameters);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
