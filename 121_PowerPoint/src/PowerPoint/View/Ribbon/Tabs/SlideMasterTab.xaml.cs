using System.Windows.Input;
using MiraLor.Controls.Ribbon;
using PowerPoint.Utils;
using TextEditing;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for SlideMasterTab.xaml
    /// </summary>
    public partial class SlideMasterTab : OfficeRadRibbonTab
    {
        public SlideMasterTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pressing the item goes through the premium check for the Themes feature.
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
