using System.Windows;
using System.Windows.Controls;
using QuareFen.Localization.Resources;

namespace MiraLor
{
    /// <summary>
    /// Asks for a document's password: an optional prompt line, the label over the password box
    /// and, where a new password is set, a second box that must repeat it. OK closes it with
    /// DialogResult true and the password in UserPassword.
    /// </summary>
    public class PasswordBetaDialog : Window
    {
        private readonly TextBlock promptText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8), Visibility = Visibility.Collapsed };
        private readonly ContentControl labelText = new ContentControl { Margin = new Thickness(0, 0, 0, 4) };
        private readonly PasswordBox passwordBox = new PasswordBox { MinWidth = 280 };
        private readonly PasswordBox repeatBox = new PasswordBox { MinWidth = 280, Margin = new Thickness(0, 8, 0, 0) };
        private readonly TextBlock mismatchText = new TextBlock { Margin = new Thickness(0, 4, 0, 0), Visibility = Visibility.Collapsed };
        private readonly bool confirmPassword;

        public PasswordBetaDialog() : this(false)
        {
        }

        /// <param name="confirmPassword">True where a new password is set: it is typed twice.</param>
        public PasswordBetaDialog(bool confirmPassword)
        {
            this.confirmPassword = confirmPassword;
            mismatchText.Text = SharedStrings.PasswordMismatch;

            Button okButton = new Button { Content = SharedStrings.GeneralDialog_OK, IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
            okButton.Click += OnOkClick;
            Button cancelButton = new Button { Content = SharedStrings.GeneralDialog_Cancel, IsCancel = true, MinWidth = 80 };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(promptText);
            panel.Children.Add(labelText);
            panel.Children.Add(passwordBox);
            if (confirmPassword)
            {
                panel.Children.Add(repeatBox);
                panel.Children.Add(mismatchText);
            }

            panel.Children.Add(buttons);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Loaded += (s, e) => passwordBox.Focus();
        }

        /// <summary>The label: a text, or a TextBlock that callers build (e.g. with the file name in bold).</summary>
        public object PasswordLabel
        {
            get => labelText.Content;
            set => labelText.Content = value;
        }

        public string Prompt
        {
            get => promptText.Text;
            set
            {
                promptText.Text = value;
                promptText.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string UserPassword => passwordBox.Password;

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (confirmPassword && passwordBox.Password != repeatBox.Password)
            {
                mismatchText.Visibility = Visibility.Visible;
                repeatBox.Focus();
                return;
            }

            DialogResult = true;
        }
    }
}
