/*
 * Code-behind for the password recovery template. GridLoaded takes the PasswordRecoveryViewModel
 * from the grid's DataContext. The account id field takes focus when the view model has no email
 * yet.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MiraLor.Controls;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for PasswordRecoveryView.xaml
    /// </summary>
    public partial class PasswordRecoveryView : ResourceDictionary
    {
        private PasswordRecoveryViewModel _viewModel;

        private void GridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (FrameworkElement)sender;
            _viewModel = grid.DataContext as PasswordRecoveryViewModel;

            if (_viewModel == null)
            {
                throw new ArgumentNullException("PasswordRecoveryViewModel expected for DataContext.");
            }
        }

        /// <summary>
        /// Relies on GridLoaded having set _viewModel first; otherwise the email read fails.
        /// </summary>
        private void AccountIdControlLoaded(object sender, RoutedEventArgs e)
        {
            AccountIdControl accountId = (AccountIdControl)sender;
            if (string.IsNullOrEmpty(this._viewModel.Email))
            {
                accountId.Focus();
            }
        }
    }
}
