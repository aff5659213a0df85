/*
 * Hosts the contacts account migration view. The view model is set as the data context before the
 * XAML loads, the window is shrunk to fit the work area height, and closing the window cancels the
 * current migration step when that step supports cancellation.
 */
using System;
using System.Windows;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for ContactsAccountMigrationWindow.xaml
    /// </summary>
    public partial class ContactsAccountMigrationWindow
    {
        private readonly AccountMigrationViewModel accountMigrationViewModel;

        public ContactsAccountMigrationWindow(AccountMigrationViewModel accountMigrationViewModel)
        {
            // Assigned before InitializeComponent, so the bindings created while the XAML loads
            // already have the view model as their source.
            DataContext = accountMigrationViewModel;

            InitializeComponent();

            // For example, a designed height of 900 on a work area 860 high moves the window to
            // the top and sets its height to 860.
            if (Height > SystemParameters.WorkArea.Height)
            {
                Top = 0;
                Height = SystemParameters.WorkArea.Height;
            }

            this.accountMigrationViewModel = accountMigrationViewModel;
        }

        /// <summary>
        /// Only a current view model that implements ICancelable is cancelled; any other step is
        /// left running.
        /// </summary>
        private void AccountMigrationWindow_OnClosed(object sender, EventArgs e)
        {
            (accountMigrationViewModel.CurrentViewModel as ICancelable)?.Cancel();
        }
    }
}
