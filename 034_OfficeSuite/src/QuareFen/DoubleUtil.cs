using System;

namespace QuareFen
{
    /// <summary>
    /// Compares doubles as layout does: values closer than a relative epsilon count as equal.
    /// </summary>
    public static class DoubleUtil
    {
        // Smallest e such that 1.0 + e != 1.0.
        internal const double DBL_EPSILON = 2.2204460492503131e-016;

        public static bool AreClose(this double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DBL_EPSILON;
            double delta = value1 - value2;
            return -eps < delta && eps > delta;
        }

        public static bool LessThan(this double value1, double value2)
        {
            return value1 < value2 && !AreClose(value1, value2);
        }

        public static bool GreaterThan(this double value1, double value2)
        {
            return value1 > value2 && !AreClose(value1, value2);
        }

        public static bool LessThanOrClose(this double value1, double value2)
        {
            return value1 < value2 || AreClose(value1, value2);
        }

        public static bool GreaterThanOrClose(this double value1, double value2)
        {
            return value1 > value2 || AreClose(value1, value2);
        }

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < 10.0 * DBL_EPSILON;
        }

        public static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }

        /// <summary>
        /// Rounds half away from zero, so 0.5 gives 1 and -0.5 gives -1.
        /// </summary>
        public static int DoubleToInt(double value)
        {
            return 0 < value ? (int)(value + 0.5) : (int)(value - 0.5);
        }
    }
}
