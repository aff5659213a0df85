namespace SynchronizerApp.Upgrade.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for GoPremiumControl.xaml
    /// </summary>
    public partial class GoPremiumControl : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the control has no logic of its own.
        /// </summary>
        public GoPremiumControl()
        {
            this.InitializeComponent();
        }
    }
}
