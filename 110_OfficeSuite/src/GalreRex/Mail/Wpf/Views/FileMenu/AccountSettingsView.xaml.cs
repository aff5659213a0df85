/*
 * Code-behind for the account settings view, derived from UserControlBase. Its constructor loads
 * the XAML and adds no other behaviour.
 */
using System.Windows;
using GalreRex.Mail.Wpf.Controls;

namespace GalreRex.Mail.Wpf.Views.FileMenu
{
    /// <summary>
    /// Interaction logic for AccountSettingsView.xaml
    /// </summary>
    public partial class AccountSettingsView : UserControlBase
    {
        public AccountSettingsView()
        {
            InitializeComponent();
            Loaded += (s, e) => { };
        }
    }
}
