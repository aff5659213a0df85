using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace OfficeSuite.Contacts.Wpf.Views.MainLayout.Sections
{
    /// <summary>
    /// Interaction logic for ContactsMainLayoutContactsListSectionView.xaml
    /// </summary>
    public partial class ContactsMainLayoutContactsListSectionView : UserControl
    {
        public ContactsMainLayoutContactsListSectionView()
        {
            // Creates the elements declared in the markup; any later constructor code needs them.
            InitializeComponent();
        }
    }
}
