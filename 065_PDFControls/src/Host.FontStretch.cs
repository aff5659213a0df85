using System.Windows;
using System.Windows.Media;

namespace PDF.Controls
{
    public partial class Host
    {
        /// <summary>
        /// Maps a WPF stretch to a width percentage; any value not listed, such as Normal, gives
        /// 100.
        /// </summary>
        public static double FontStretchToPercentage(FontStretch stretch)
        {
            if (stretch == FontStretches.UltraCondensed)
            {
                return 50.0;
            }
            if (stretch == FontStretches.ExtraCondensed)
            {
                return 62.5;
            }
            if (stretch == FontStretches.Condensed)
            {
                return 75.0;
            }
            if (stretch == FontStretches.SemiCondensed)
            {
                return 87.5;
            }
            if (stretch == FontStretches.Medium)
            {
                return 100.0;
            }
            if (stretch == FontStretches.SemiExpanded)
            {
                return 112.5;
            }
            if (stretch == FontStretches.Expanded)
            {
                return 125.0;
            }
            if (stretch == FontStretches.ExtraExpanded)
            {
                return 150.0;
            }
            if (stretch == FontStretches.UltraExpanded)
            {
                return 200.0;
            }
            return 100.0;
        }

        /// <summary>
        /// Inverse of FontStretchToPercentage; values between the named steps round toward 100,
        /// e.g. 90 gives Normal and 140 gives Expanded.
        /// </summary>
        public static FontStretch FontStretchFromPercentage(double stretch)
        {
            if (stretch <= 50.0)
            {
                return FontStretches.UltraCondensed;
            }
            if (stretch <= 62.5)
            {
                return FontStretches.ExtraCondensed;
            }
            if (stretch <= 75.0)
            {
                return FontStretches.Condensed;
            }
            if (stretch <= 87.5)
            {
                return FontStretches.SemiCondensed;
            }
            // The expanded checks run from widest to narrowest so that the first match is the
            // largest step not above the value.
            if (stretch >= 200.0)
            {
                return FontStretches.UltraExpanded;
            }
            if (stretch >= 150.0)
            {
                return FontStretches.ExtraExpanded;
            }
            if (stretch >= 125.0)
            {
                return FontStretches.Expanded;
            }
            if (stretch >= 112.5)
            {
                return FontStretches.SemiExpanded;
            }
            return FontStretches.Normal;
        }
    }
}
