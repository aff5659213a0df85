/*
 * Per-platform support cell for the UWP layout. The shorter constructors set any omitted flag to
 * false, so UwpOsFeature() means neither platform is supported.
 */
namespace MiraLor.Controls.Dialogs.OneStep
{
    public class UwpOsFeature : FeatureSupport
    {
        public UwpOsFeature() : this(false, false)
        {
        }

        public UwpOsFeature(bool isWindowsSupported) : this(isWindowsSupported, false)
        {
        }

        public UwpOsFeature(bool isWindowsSupported, bool isMobileSupported)
        {
            IsWindowsSupported = isWindowsSupported;
            IsMobileSupported = isMobileSupported;
        }

        public bool IsWindowsSupported { get; }

        public bool IsMobileSupported { get; }
    }
}
