/*
 * A premium-feature prompt that forwards Feature and Message to its embedded premium control and
 * passes a command parameter to the upgrade button.
 */
using System.Windows;

namespace MiraLor
{
    public partial class PremiumFeatureDialog : TileWindow
    {
        public PremiumFeatureDialog()
            : base()
        {
            InitializeComponent();
        }

        public string Feature
        {
            get
            {
                return PremiumControl.Feature;
            }
            set
            {
                PremiumControl.Feature = value;
            }
        }
        public string Message
        {
            get
            {
                return PremiumControl.Message;
            }
            set
            {
                PremiumControl.Message = value;
            }
        }

        public string UpgradeButtonCommandParameter
        {
            set
            {
                upgradeButton.CommandParameter = value;
            }
        }

        /// <summary>
        /// Only closes the window; unlike WatermarkDialog's ShouldContinue, this dialog records no
        /// result.
        /// </summary>
        private void upgradeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
