/*
 * Code-behind for a password-change dialog. Each edit to the three password boxes revalidates them
 * and enables the submit button only for a valid combination. Submitting hands the old and new
 * passwords to the view model in DataContext. Failures show as text in the error label and leave
 * the dialog open.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;             // DialogWindow2
using MiraLor.BrivoVia;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangePasswordDialog.xaml
    /// </summary>
    public partial class ChangePasswordDialog : DialogWindow2
    {

        #region Constructor

        public ChangePasswordDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region UI events

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Example: old "a", new "b" and confirm "c" pass the first two tests and fail the
            // last, so the button stays disabled and the mismatch message shows. Any empty field
            // disables the button without a message.
            bool enableChangePassword = true;
            // Cleared first so that a message from an earlier keystroke disappears once its
            // condition no longer holds.
            PasswordError.Text = String.Empty;

            // Get the passwords
            string oldPassword = OldPassword.Password;
            string newPassword = NewPassword.Password;
            string newPasswordConfirm = NewPasswordConfirm.Password;

            // Enable the ChangePassword button only if passwords are valid
            if (String.IsNullOrEmpty(oldPassword) ||
                String.IsNullOrEmpty(newPassword) ||
                String.IsNullOrEmpty(newPasswordConfirm))
            {
                enableChangePassword = false;
            }
            else if (oldPassword == newPassword)
            {
                enableChangePassword = false;
                PasswordError.Text = SharedStrings.SamePassword;
            }
            else if (!newPassword.Equals(newPasswordConfirm))
            {
                enableChangePassword = false;
                PasswordError.Text = SharedStrings.PasswordMismatch;
            }

            // Set the button
            ChangePasswordButton.IsEnabled = enableChangePassword;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel button clicked, we close the dialog
            this.DialogResult = false;
        }

        /// <summary>
        /// Every exception type is caught below, so none escapes this async void handler; the
        /// section is re-enabled on both success and failure.
        /// </summary>
        private async void ChangePasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // First we disable the button to ChangePassword
            PasswordsSection.IsEnabled = false;
            PasswordError.Text = String.Empty;

            // Change the password and close the dialog
            try
            {
                // If DataContext does not implement IChangePasswordViewModel, the cast throws
                // inside the try and shows the generic error message.
                var viewModel = (IChangePasswordViewModel)this.DataContext;
                await viewModel.ChangePassword(OldPassword.Password, NewPassword.Password, CancellationToken.None);
                // Setting DialogResult closes the dialog, and this line runs only when the change
                // completed without throwing.
                this.DialogResult = true;
            }
            catch (OfficeSuite.BrivoVia.Exceptions.ServerUnavailableException)
            {
                // Display a message to the user
                PasswordError.Text = SharedStrings.NoConnectionError;
            }
            catch (MiraLor.BrivoVia.Errors.BrivoViaException ex)
            {
                // The specific catches must stay ahead of the catch-all, which would otherwise
                // replace their messages with the generic one.
                PasswordError.Text = ex.GetLocalizedErrorMessage();
            }
            catch (System.Exception)
            {
                // Display a message to the user
                PasswordError.Text = SharedStrings.OSM_GenericErrorMessage;
            }

            // Enable the controls again
            PasswordsSection.IsEnabled = true;
        }

        #endregion

        private void PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Paste)
            {
                // Marking the query handled stops it here, so Cut, Copy and Paste stay disabled
                // wherever this handler is attached.
                e.CanExecute = false;
                e.Handled = true;
            }
        }
    }
}
