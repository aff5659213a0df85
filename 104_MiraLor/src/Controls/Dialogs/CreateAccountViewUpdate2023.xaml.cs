/*
 * Code-behind for a sign-up view that, as each input loads, either focuses the first empty field
 * in the order email, full name, password or re-runs the view model's check command on a value
 * already filled in. GridLoaded must run before the other handlers, since each of them uses the
 * _viewModel it stores.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiraLor.Controls.Dialogs.Login.CreateAccount;

namespace MiraLor.Controls.Dialogs
{
    public partial class CreateAccountViewUpdate2023
    {
        private RadPasswordBox _passBox;
        private CreateAccountViewModelUpdate2023 _viewModel;

        private void GridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (FrameworkElement)sender;
            _viewModel = grid.DataContext as CreateAccountViewModelUpdate2023;

            // A missing DataContext or one of another type fails here, so the later handlers can
            // use _viewModel without null checks.
            if (_viewModel == null)
                throw new ArgumentNullException("CreateAccountViewModelUpdate2023 expected for DataContext.");
            
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var txtBox = (TextBox)sender;

            if (string.IsNullOrEmpty(_viewModel.Email))
            {
                txtBox.Focus();
            }
            else
            {
                _viewModel.CheckEmailCommand.Execute(_viewModel.Email);
            }
        }

        private void FullNameTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            var txtBox = (TextBox)sender;
            
            // With Email set and FullName empty, this box takes focus; with both set, focus is
            // left for the password box.
            if (!string.IsNullOrEmpty(_viewModel.Email) && string.IsNullOrEmpty(_viewModel.FullName))
            {
                txtBox.Focus();
            }
            else if (!string.IsNullOrEmpty(_viewModel.FullName))
            {
                _viewModel.CheckFullNameCommand.Execute(_viewModel.FullName);
            }
        }

        private void PasswordSignUp_Loaded(object sender, RoutedEventArgs e)
        {
            _passBox = (RadPasswordBox)sender;

            if (!string.IsNullOrEmpty(_viewModel.Email) && !string.IsNullOrEmpty(_viewModel.FullName))
            {
                _passBox?.Focus();
            }

            // Subscribes on every Loaded, removing any earlier subscription so a reloaded box keeps
            // one handler.
            _passBox.PasswordChanged -= Password_PasswordChanged;
            _passBox.PasswordChanged += Password_PasswordChanged;
        }

        /// <summary>
        /// Reads the stored box rather than sender, so IsPasswordEmpty follows whichever box loaded
        /// last.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e) =>
            _viewModel.IsPasswordEmpty = string.IsNullOrEmpty(_passBox.Password);
    }
}
