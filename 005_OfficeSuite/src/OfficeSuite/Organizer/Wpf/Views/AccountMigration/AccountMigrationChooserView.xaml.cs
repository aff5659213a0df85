/*
 * Code-behind that, once loaded, makes CommandManager re-query CanExecute for commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Views.AccountMigration;

public partial class AccountMigrationChooserView
{
    public AccountMigrationChooserView()
    {
        InitializeComponent();

        Loaded += (_, _) => CommandManager.InvalidateRequerySuggested();
    }
}
