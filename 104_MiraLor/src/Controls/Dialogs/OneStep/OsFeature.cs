/*
 * Holds two read-only support flags that are set once at construction. The shorter constructors
 * chain to the two-argument one, so any flag that isn't given stays false.
 */
namespace MiraLor.Controls.Dialogs.OneStep
{
    public class OsFeature : FeatureSupport
    {
        public OsFeature() :
            this(false, false)
        {
        }

        public OsFeature(bool isWindowsSupported) :
            this(isWindowsSupported, false)
        {
        }

        public OsFeature(bool isWindowsSupported, bool isMobileSupported)
        {
            IsWindowsSupported = isWindowsSupported;
            IsMobileSupported = isMobileSupported;
        }

        public bool IsWindowsSupported { get; }

        public bool IsMobileSupported { get; }
    }
}
