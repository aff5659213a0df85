using System.Windows.Input;
using MiraLor.Controls.Ribbon;
using PowerPoint.Utils;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for SlideshowTab.xaml
    /// </summary>
    public partial class SlideshowTab : OfficeRadRibbonTab
    {
        public SlideshowTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pressing the item goes through the premium check for the PresenterView feature.
        /// </summary>
        private void RadMenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OtherExtensions.HandlePremiumRadMenuItem(sender, PowerpointLockedFeatures.PresenterView);
        }

        /// <summary>Enter on the item, from the keyboard, goes through the same check.</summary>
        private void RadMenuItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = e.Key == Key.Enter && OtherExtensions.HandlePremiumRadMenuItem(sender, PowerpointLockedFeatures.PresenterView);
        }
    }
}
