/*
 * Code-behind that only loads the view's XAML.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Views.AccountMigration;

public partial class AccountMigrationView
{
    public AccountMigrationView()
    {
        InitializeComponent();
    }
}
