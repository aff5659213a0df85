/*
 * Code-behind for an address details dialog: OK sets DialogResult true before closing, Cancel
 * closes without setting it, and Clear empties the address.
 */
using System.Windows;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

namespace OfficeSuite.Contacts.Wpf.Windows.ContactDialogs
{
    public partial class AddressDetailsWindow
    {
        public AddressDetailsWindow(object viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void OkButton_Click(object _, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object _, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clear acts only when the data context is a ContactAddressViewModel; any other view model
        /// is left unchanged.
        /// </summary>
        private void ClearButton_Click(object _, RoutedEventArgs e)
        {
            (this.DataContext as ContactAddressViewModel)?.Clear();
        }
    }
}
