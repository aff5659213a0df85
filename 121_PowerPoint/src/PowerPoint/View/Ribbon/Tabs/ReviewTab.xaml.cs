using System.Windows.Input;
using MiraLor.Controls.Ribbon;
using PowerPoint.Utils;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for ReviewTab.xaml
    /// </summary>
    public partial class ReviewTab : OfficeRadRibbonTab
    {
        public ReviewTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pressing the item goes through the premium check for the Inking feature.
        /// </summary>
        private void RadMenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OtherExtensions.HandlePremiumRadMenuItem(sender, PowerpointLockedFeatures.Inking);
        }

        /// <summary>Enter on the item, from the keyboard, goes through the same check.</summary>
        private void RadMenuItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = e.Key == Key.Enter && OtherExtensions.HandlePremiumRadMenuItem(sender, PowerpointLockedFeatures.Inking);
        }
    }
}
