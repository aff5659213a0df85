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
    }
}
