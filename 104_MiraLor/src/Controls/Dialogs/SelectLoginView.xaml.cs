/*
 * Code-behind for the login selection template. GridLoaded captures the SelectLoginViewModel from
 * the grid's DataContext. The account id field takes focus when no email is known. The password
 * box reports whether it is empty to the view model and takes focus whenever it becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectLoginView.xaml
    /// </summary>
    public partial class SelectLoginView : ResourceDictionary
    {
        private SelectLoginViewModel viewModel;
        private RadPasswordBox passBox;

        private void GridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (FrameworkElement)sender;
            this.viewModel = grid.DataContext as SelectLoginViewModel;

            if (this.viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel), "DataContext cannot be null.");
            }
        }

        /// <summary>
        /// Relies on GridLoaded having run first; the prefilled email from an email login skips
        /// this focus.
        /// </summary>
        private void AccountIdControlLoaded(object sender, RoutedEventArgs e)
        {
            AccountIdControl accountId = (AccountIdControl)sender;
            if (string.IsNullOrEmpty(this.viewModel.Email))
            {
                accountId.Focus();
            }
        }

        private void PasswordBoxLoaded(object sender, RoutedEventArgs e)
        {
            this.passBox = (RadPasswordBox)sender;

            // Each handler is removed before being added, so repeated Loaded events leave exactly
            // one handler per event.
            this.passBox.PasswordChanged -= this.Password_PasswordChanged;
            this.passBox.PasswordChanged += this.Password_PasswordChanged;

            this.passBox.IsVisibleChanged -= this.PassBox_IsVisibleChanged;
            this.passBox.IsVisibleChanged += this.PassBox_IsVisibleChanged;
        }

        private void PassBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only to the box being shown, not hidden, and then gives it focus.
            if ((bool)e.NewValue && this.passBox?.Visibility == Visibility.Visible)
            {
                this.passBox?.Focus();
            }
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Reads the stored passBox, so the last loaded box is the one reported to the view
            // model.
            this.viewModel.IsPasswordEmpty = string.IsNullOrEmpty(this.passBox.Password);
        }
    }
}
