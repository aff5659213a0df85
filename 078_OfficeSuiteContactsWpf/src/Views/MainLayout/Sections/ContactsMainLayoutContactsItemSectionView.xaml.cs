/*
 * Code-behind for a user control that does nothing beyond building its XAML-defined content
 * through InitializeComponent in the constructor.
 */
using System.Windows.Controls;

namespace OfficeSuite.Contacts.Wpf.Views.MainLayout.Sections
{
    /// <summary>
    /// Interaction logic for ContactsMainLayoutContactsItemSectionView.xaml
    /// </summary>
    public partial class ContactsMainLayoutContactsItemSectionView : UserControl
    {
        public ContactsMainLayoutContactsItemSectionView()
        {
            InitializeComponent();
        }
    }
}
