using System.Windows;
using System.Windows.Controls;
using MiraLor.Controls.Dialogs;

namespace MiraLor.Controls
{
    /// <summary>
    /// The sign-in steps' password field: a password box that the step's command receives as its
    /// IPasswordFeed, so the password is read only when it is sent and never goes through a binding.
    /// PasswordChanged and IsPasswordEmpty tell the step whether anything is typed.
    /// </summary>
    public class RadPasswordBox : ContentControl, IPasswordFeed
    {
        public static readonly RoutedEvent PasswordChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(PasswordChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadPasswordBox));

        public static readonly DependencyProperty IsPasswordEmptyProperty = DependencyProperty.Register(
            nameof(IsPasswordEmpty), typeof(bool), typeof(RadPasswordBox), new PropertyMetadata(true));

        private readonly PasswordBox passwordBox = new PasswordBox();

        public RadPasswordBox()
        {
            Focusable = false;
            IsTabStop = false;
            Content = passwordBox;
            passwordBox.PasswordChanged += (sender, e) =>
            {
                IsPasswordEmpty = passwordBox.Password.Length == 0;
                RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
            };
        }

        public event RoutedEventHandler PasswordChanged
        {
            add => AddHandler(PasswordChangedEvent, value);
            remove => RemoveHandler(PasswordChangedEvent, value);
        }

        public string Password => passwordBox.Password;

        public bool IsPasswordEmpty
        {
            get => (bool)GetValue(IsPasswordEmptyProperty);
            set => SetValue(IsPasswordEmptyProperty, value);
        }

        public new bool Focus() => passwordBox.Focus();

        public string GetPassword() => passwordBox.Password;

        public void Clear() => passwordBox.Clear();
    }
}
