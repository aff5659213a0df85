/*
 * Maps the current system DPI onto a DpiScaleFactor bucket using DpiHelper's thresholds. The DPI
 * is read again on every access.
 */
namespace OfficeSuite.Framework.Wpf
{

    public class DisplaySettings
    {

        public static DpiScaleFactor ScaleFactor
        {
            get
            { 
                int currentDpi = DpiHelper.GetCurrentDPI();
                // None remains only if the DPI falls outside every range. The ranges run from 0 to
                // int.MaxValue without gaps, so only a negative DPI would give None.
                DpiScaleFactor scaleFactor = DpiScaleFactor.None;
                if (DpiHelper.SmallLowerTreshold <= currentDpi && currentDpi <= DpiHelper.SmallUpperTreshold)
                {
                    scaleFactor = DpiScaleFactor.Small;
                }
                else if (DpiHelper.MediumLowerTreshold <= currentDpi && currentDpi <= DpiHelper.MediumUpperTreshold)
                {
                    scaleFactor = DpiScaleFactor.Medium;
                }
                else if (DpiHelper.LargeLowerTreshold <= currentDpi && currentDpi <= DpiHelper.LargeUpperTreshold)
                {
                    scaleFactor = DpiScaleFactor.Large;
                }
                else if (DpiHelper.XLargeLowerTreshold <= currentDpi && currentDpi <= DpiHelper.XLargeUpperTreshold)
                {
                    scaleFactor = DpiScaleFactor.ExtraLarge;
                }
                return scaleFactor;
            }
        }
    }
}
