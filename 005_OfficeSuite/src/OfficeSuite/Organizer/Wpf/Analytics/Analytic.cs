using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Wpf.Analytics
{
    public class Analytic
    {
        public Analytic(string eventName, params (string, object)[] eventParameters)
        {
            EventName = eventName;
            // Duplicate or null parameter names throw. No parameters gives an empty dictionary.
            EventParameters = eventParameters.ToDictionary(x => x.Item1, x => x.Item2);
        }

        public string EventName { get; }
        public Dictionary<string, object> EventParameters { get; }
    }
}
