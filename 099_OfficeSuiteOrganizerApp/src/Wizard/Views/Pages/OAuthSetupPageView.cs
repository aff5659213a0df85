/*
 * OAuth setup page whose only logic copies the URL text box content to an injected clipboard
 * service when the copy link label is clicked.
 */
using CommonServiceLocator;
using OfficeSuite.Framework.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for OAuthSetupPageView.xaml
    /// </summary>
    public partial class OAuthSetupPageView : UserControl
    {
        private readonly IClipboard clipboard;

        /// <summary>
        /// The parameterless constructor, used when XAML creates the view, resolves the clipboard
        /// from the global service locator.
        /// </summary>
        public OAuthSetupPageView(): this(ServiceLocator.Current.GetInstance<IClipboard>())
        {

        }

        public OAuthSetupPageView(IClipboard clipboard)
        {
            InitializeComponent();

            this.clipboard = clipboard;
        }

        private void CopyLinkLabel_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            clipboard.SetText(UrlTextBox.Text);
        }
    }
}
