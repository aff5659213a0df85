/*
 * Pairs with XAML markup; its constructor only loads that markup.
 */
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Controls.FreeBusy
{
    /// <summary>
    /// Interaction logic for FreeBusySettingsDropDownButton.xaml
    /// </summary>
    public partial class FreeBusySettingsDropDownButton
    {
        public FreeBusySettingsDropDownButton()
        {
            // Named XAML elements are unset until this call loads the markup.
            InitializeComponent();
        }
    }
}
