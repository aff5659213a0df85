/*
 * Menu subclass whose items come from its XAML markup.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class MailMenu : Menu
    {
        public MailMenu()
        {
            InitializeComponent();
        }
    }
}
