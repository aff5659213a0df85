/*
 * Holds the single support flag for the WPF multi-device row, set once at construction.
 */
namespace MiraLor.Controls.Dialogs.OneStep
{
    public class WpfOsFeature : FeatureSupport
    {
        public WpfOsFeature(bool isSuported)
        {
            IsSuported = isSuported;
        }

        public bool IsSuported { get; }
    }
}
