/*
 * Code-behind that reports to its view model whether the new password box is empty. GridLoaded
 * takes the ChangePasswordWithCodeViewModel from the grid's DataContext and throws if it is
 * missing. NewPasswordBoxLoaded keeps the box and subscribes to PasswordChanged. The change
 * handler reads both fields, so the grid must have loaded before the first password edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangePasswordWithCodeView.xaml
    /// </summary>
    public partial class ChangePasswordWithCodeView 
    {
        private ChangePasswordWithCodeViewModel _viewModel;
        private RadPasswordBox _passBox;

        private void GridLoaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((Grid)sender).DataContext as ChangePasswordWithCodeViewModel;
            if (_viewModel == null)
                throw new ArgumentNullException("ChangePasswordWithCodeViewModel expected for DataContext.");
        }

        private void NewPasswordBoxLoaded(object sender, RoutedEventArgs e)
        {
            _passBox = sender as RadPasswordBox;
            if (_passBox == null)
                throw new ArgumentNullException("RadPasswordBox expected.");

            // Loaded can fire more than once, so any earlier handler is removed before adding it.
            _passBox.PasswordChanged -= Password_PasswordChanged;
            _passBox.PasswordChanged += Password_PasswordChanged;
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Only the empty/non-empty state reaches the view model; the password text itself is
            // not passed on.
            _viewModel.IsNewPasswordEmpty = string.IsNullOrEmpty(_passBox.Password);
        }
    }
}
