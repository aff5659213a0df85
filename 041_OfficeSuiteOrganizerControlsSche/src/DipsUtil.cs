using System;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// Utility class for comparing device-independent pixels (DIP) values with a tolerance.
    /// </summary>
    static class DipsUtil
    {
        /// <summary>
        /// Differences under 0.001 DIP count as equal: 10.0004 equals 10, but 10.002 does not.
        /// </summary>
        static double epsilon = 0.001;

        /// <summary>
        /// Determines whether two DIP values are approximately equal within <see cref="epsilon"/>.
        /// </summary>
        public static bool Equal(double value1, double value2) => Math.Abs(value1 - value2) < epsilon;

        /// <summary>
        /// Determines whether <paramref name="value1"/> is approximately equal to or less than <paramref name="value2"/>.
        /// </summary>
        public static bool LessThanOrEqual(double value1, double value2) => Equal(value1, value2) || value2 > value1;
    }
}
