/*
 * Code-behind that only loads the contacts view's XAML.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Views.AccountMigration;

public partial class ContactsAccountMigrationView
{
    public ContactsAccountMigrationView()
    {
        InitializeComponent();
    }
}
