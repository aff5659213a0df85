/*
 * A content control for the login wizard layout that exposes a bindable HeaderText. It sets
 * DefaultStyleKey to its own type so it picks up its own default style.
 */
namespace MiraLor.Controls.Dialogs
{
    using System.Windows;
    using QuareFen.Wpf.Controls;
    
    public class LoginWizardLayoutControl : AutomatableContentControl
    {
        /// <summary>
        /// Defaults to an empty string, so an unset header reads as empty rather than null.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty
            = DependencyProperty.Register(
                nameof(HeaderText),
                typeof(string),
                typeof(LoginWizardLayoutControl),
                new PropertyMetadata(string.Empty));

        public LoginWizardLayoutControl()
        {
            this.DefaultStyleKey = typeof(LoginWizardLayoutControl);
        }

        public string HeaderText
        {
            get { return (string)this.GetValue(HeaderTextProperty); }
            set { this.SetValue(HeaderTextProperty, value); }
        }        
    }
}
