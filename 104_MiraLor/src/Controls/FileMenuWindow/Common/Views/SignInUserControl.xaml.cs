/*
 * Code-behind for the sign-in view; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;


namespace MiraLor.Controls.FileMenuWindow.Common.Views
{
    /// <summary>
    /// Interaction logic for SignInUserControl.xaml
    /// </summary>
    public partial class SignInUserControl : UserControl
    {
        public SignInUserControl()
        {
            InitializeComponent();
        }

    }
}
