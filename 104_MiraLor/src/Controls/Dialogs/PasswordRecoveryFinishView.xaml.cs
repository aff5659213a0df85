/*
 * Code-behind for the password recovery finish template. GridLoaded takes the
 * PasswordRecoveryFinishViewModel from the grid's DataContext. The loaded handlers then focus the
 * email box when no email is known, and the password box otherwise. They also copy whether the
 * password is empty into the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiraLor.Controls.Dialogs;

namespace MiraLor.Controls.Dialogs
{
    public partial class PasswordRecoveryFinishView : ResourceDictionary
    {
        private PasswordRecoveryFinishViewModel viewModel;
        private RadPasswordBox passBox;

        /// <summary>
        /// Has to run before the other handlers, because they dereference viewModel.
        /// </summary>
        private void GridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (FrameworkElement)sender;
            this.viewModel = grid.DataContext as PasswordRecoveryFinishViewModel;

            if (this.viewModel == null)
            {
                throw new ArgumentNullException("PasswordRecoveryFinishViewModel expected for DataContext.");
            }
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            if (string.IsNullOrEmpty(this.viewModel.Email))
            {
                textBox.Focus();
            }
        }

        private void PasswordSignUp_Loaded(object sender, RoutedEventArgs e)
        {
            this.passBox = (RadPasswordBox)sender;

            if (!string.IsNullOrEmpty(this.viewModel.Email))
            {
                this.passBox?.Focus();
            }

            // Removing before adding leaves a single subscription when the box is loaded again.
            this.passBox.PasswordChanged -= this.Password_PasswordChanged;
            this.passBox.PasswordChanged += this.Password_PasswordChanged;
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Feeds the view model's IsPasswordEmpty, which enables or disables the sign-in
            // command.
            this.viewModel.IsPasswordEmpty = string.IsNullOrEmpty(this.passBox.Password);
        }
    }
}
