using System.Windows.Input;
using MiraLor.Controls.Ribbon;
using PowerPoint.Utils;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : OfficeRadRibbonTab
    {
        public DesignTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pressing the item goes through the premium check for the Themes feature before the item
        /// acts.
        /// </summary>
        private void RadMenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            OtherExtensions.HandlePremiumRadMenuItem(sender, nameof(PowerpointLockedFeatures.Themes));
        }

        /// <summary>Enter on the item, from the keyboard, goes through the same check.</summary>
        private void RadMenuItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = e.Key == Key.Enter && OtherExtensions.HandlePremiumRadMenuItem(sender, nameof(PowerpointLockedFeatures.Themes));
        }
    }
}
