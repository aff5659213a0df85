/*
 * Keeps a process-wide list of named startup checkpoints, in call order, each with the elapsed
 * time since process start. Callers read snapshots of the list and can clear it.
 */
using System;
using System.Collections.Generic;
using QuareFen.Diagnostics;

namespace OfficeSuite.Organizer.Common
{
    public static class AppStartupInfo
    {
        static List<KeyValuePair<string, TimeSpan>> timeStepsSinceProcessStart =
            new List<KeyValuePair<string, TimeSpan>>();

        public static void RecordCheckpoint(string marker)
        {
            TimeSpan passed = ProcessStartupInfo.TimeSinceProcessStart;
            // A repeated marker is added as a separate entry.
            timeStepsSinceProcessStart.Add(new KeyValuePair<string, TimeSpan>(marker, passed));
        }

        public static IEnumerable<KeyValuePair<string, TimeSpan>> Checkpoints
        {
            get
            {
                // Returns a copy, so later checkpoints or a Reset leave an earlier snapshot
                // unchanged.
                return new List<KeyValuePair<string, TimeSpan>>(timeStepsSinceProcessStart);
            }
        }

        public static void Reset()
        {
            timeStepsSinceProcessStart.Clear();
        }
    }
}
