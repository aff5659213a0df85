using System.Windows;

namespace MiraLor.Wpf.Controls.Controls.Dialogs
{
    /// <summary>
    /// The locked feature dialog of the desktop and sideloaded editions (its view model is
    /// LockedFeatureDialogViewModel); the upgrade closes it, and so do the continue and close buttons.
    /// </summary>
    public partial class LockedFeatureDialog : TileWindow
    {
        public LockedFeatureDialog()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
