/*
 * Exposes a sign-in command and a message string as dependency properties, so a template or style
 * can bind a button and text to them. The control runs no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls
{
    public class SignInControl : Control
    {
        public ICommand SignInCommand
        {
            get { return (ICommand)GetValue(SignInCommandProperty); }
            set { SetValue(SignInCommandProperty, value); }
        }

        /// <summary>
        /// Unless it is set or bound, UploadMessage reads back this placeholder text. The CLR
        /// wrapper below only forwards to GetValue and SetValue, so bindings that write the
        /// dependency property directly skip it.
        /// </summary>
        public static readonly DependencyProperty UploadMessageProperty =
            DependencyProperty.Register("UploadMessage", typeof(string), typeof(SignInControl), new PropertyMetadata("Put your message here!"));

        public static readonly DependencyProperty SignInCommandProperty =
            DependencyProperty.Register("SignInCommand", typeof(ICommand), typeof(SignInControl));

        public string UploadMessage
        {
            get
            {
                return (string)GetValue(UploadMessageProperty);
            }
            set
            {
                SetValue(UploadMessageProperty, value);
            }
        }

        public SignInControl()
        {
        }
    }
}
