using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.AutoUpdate.UI
{
    /// <summary>
    /// Interaction logic for AskForInstallDialog.xaml
    /// </summary>
    public partial class AskForInstallDialog : FullScreenWindowBase
    {
        public AskForInstallDialog()
        {
            InitializeComponent();
            this.CacheTarget = null;
        }

        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            // The window closes before the view model acts, so the installer starts after
            // dismissal.
            base.Close();

            // Without an UpdateUIViewModel as DataContext, Install and Skip only close the dialog.
            UpdateUIViewModel viewModel = this.DataContext as UpdateUIViewModel;
            if (viewModel != null)
            {
                viewModel.CallInstaller();
            }
        }

        private void LaterButton_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes first, then records the skip through the view model.
            base.Close();

            UpdateUIViewModel viewModel = this.DataContext as UpdateUIViewModel;
            if (viewModel != null)
            {
                viewModel.SkipThisUpdate();
            }
        }

        private void DetailsView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F5 is swallowed so the embedded browser does not reload the details page.
            if (e.Key == Key.F5)
            {
                e.Handled = true;
            }
        }
    }
}
