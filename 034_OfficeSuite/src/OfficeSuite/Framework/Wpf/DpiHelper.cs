/*
 * Reads the system DPI through reflection on WPF's non-public SystemParameters.Dpi property. It
 * also defines contiguous DPI ranges around 96, 120, 144 and 192 for scale-factor selection.
 */
using System.Reflection;
using System.Windows;

namespace OfficeSuite.Framework.Wpf
{
    public static class DpiHelper
    {
        private const int Small = 96;
        private const int Medium = 120;
        private const int Large = 144;
        private const int XLarge = 192;

        public static readonly int SmallLowerTreshold = 0;
        /// <summary>
        /// Each upper bound is truncated to int: 96 × 1.125 gives 108 and 120 × 1.1 gives 132. That
        /// makes the ranges 0–108, 109–132, 133–168 and 169 upward.
        /// </summary>
        public static readonly int SmallUpperTreshold = (int)(Small * 1.125);
        public static readonly int MediumLowerTreshold = SmallUpperTreshold + 1;
        public static readonly int MediumUpperTreshold = (int)(Medium * 1.1);
        public static readonly int LargeLowerTreshold = MediumUpperTreshold + 1;
        public static readonly int LargeUpperTreshold = 168;
        public static readonly int XLargeLowerTreshold = LargeUpperTreshold + 1;
        public static readonly int XLargeUpperTreshold = int.MaxValue;

        public static int GetCurrentDPI()
        {
            var propertyInfo = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)propertyInfo.GetValue(null, null);
        }

        public static double GetCurrentDPIScaleFactor()
        {
            double value = GetCurrentDPI();
            // The result is the ratio to 96 DPI. For example, 144 DPI gives 1.5.
            return value / Small;
        }
    }
}
