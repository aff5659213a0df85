/*
 * Code-behind handlers take the dialog's view model from the grid's DataContext, focus the account
 * id control when the email is empty or the password box otherwise, and keep IsPasswordEmpty in
 * step with the password. The later handlers read viewModel unchecked, so they rely on GridLoaded
 * having run first.
 */
using System;
using System.Windows;

namespace MiraLor.Controls.Dialogs;

    /// <summary>
    /// Interaction logic for SelectLoginViewUpdate2023.xaml
    /// </summary>
    public partial class SelectLoginViewUpdate2023 : ResourceDictionary
    {
        private SelectLoginViewModel? viewModel;
        private RadPasswordBox? passBox;

        private void GridLoaded(object sender, RoutedEventArgs e)
    {
        var element = (FrameworkElement)sender;
        viewModel = element.DataContext as SelectLoginViewModel;

        // This is also thrown when DataContext is another type, since the as cast then yields
        // null.
        if (viewModel is null)
            throw new ArgumentNullException(nameof(viewModel), "DataContext cannot be null.");
    }

    private void AccountIdControlLoaded(object sender, RoutedEventArgs e)
    {
        var accountId = (AccountIdControl)sender;

        if (string.IsNullOrEmpty(viewModel.Email))
            accountId.Focus();
    }

    private void PasswordBoxLoaded(object sender, RoutedEventArgs e)
    {
        passBox = (RadPasswordBox)sender;
        // The handler is removed before it is added, so a box that loads twice keeps one
        // handler.
        passBox.PasswordChanged -= Password_PasswordChanged;
        passBox.PasswordChanged += Password_PasswordChanged;

        if (!string.IsNullOrWhiteSpace(viewModel.Email))
            passBox?.Focus();
    }

    private void Password_PasswordChanged(object sender, RoutedEventArgs e)
    {
        // Reads the box stored by the latest PasswordBoxLoaded, not sender.
        viewModel.IsPasswordEmpty = string.IsNullOrEmpty(passBox.Password);
    }
}
