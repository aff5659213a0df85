/*
 * Declares a WPF control exposing a command and an account string as dependency properties, so a
 * template can bind to the command and display the account.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SynchronizerApp.Controls
{
    public class WelcomeScreen : Control
    {
        /// <summary>
        /// Neither property has metadata, so both default to null until bound or set.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(WelcomeScreen));

        public static readonly DependencyProperty AccountProperty =
            DependencyProperty.Register("Account", typeof(string), typeof(WelcomeScreen));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string Account
        {
            get { return (string)GetValue(AccountProperty); }
            set { SetValue(AccountProperty, value); }
        }
    }
}
