/*
 * Records named startup checkpoints in call order, each paired with the time elapsed since process
 * start, in one static list shared by the whole process until Reset clears it.
 */
using System.Collections.Generic;
using QuareFen.Diagnostics;

namespace OfficeSuite.Organizer.Shell.Diagnostics
{
    public static class AppStartupInfo
    {
        private static List<KeyValuePair<string, System.TimeSpan>> timeStepsSinceProcessStart = new List<KeyValuePair<string, System.TimeSpan>>();

        public static void RecordCheckpoint(string marker)
        {
            var delta = ProcessStartupInfo.TimeSinceProcessStart;
            timeStepsSinceProcessStart.Add(new KeyValuePair<string, System.TimeSpan>(marker, delta));
        }

        public static IEnumerable<KeyValuePair<string, System.TimeSpan>> Checkpoints
        {
            get
            {
                // Returns a copy of the list, so checkpoints recorded later do not appear in a
                // result already returned.
                return new List<KeyValuePair<string, System.TimeSpan>>(timeStepsSinceProcessStart);
            }
        }

        public static void Reset()
        {
            // Checkpoints recorded after a reset still measure from process start, not from the
            // reset.
            timeStepsSinceProcessStart.Clear();
        }
    }
}
