/*
 * Address book picker dialog: Add, or Enter in a grid cell, runs the view model's check-selected
 * command and then closes with DialogResult true, while Close leaves it unset.
 */
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;

namespace OfficeSuite.Contacts.Wpf.Windows
{
    public partial class AddressbookDialogWindow
    {
        public AddressbookDialogWindow(AddressbookDialogViewModel viewModel, Window owner, bool showIconColumn)
        {
            this.DataContext = viewModel;
            this.Owner = owner;
            this.InitializeComponent();
            this.AddressbookView.IconColumnVisibility = showIconColumn ? Visibility.Visible : Visibility.Collapsed;

            // Once loaded, keyboard focus moves to the first element in tab order.
            this.Loaded += (_, _) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            CheckSelectedIfNoneCheckedAndClose();
        }

        /// <summary>
        /// Only keys coming from a grid cell are handled; Delete is marked handled with nothing
        /// else done, so the grid does not act on it.
        /// </summary>
        private void AddressbookView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && e.OriginalSource is System.Windows.Controls.DataGridCell)
            {
                this.CheckSelectedIfNoneCheckedAndClose();
                e.Handled = true;
            }
            else if (e.Key == Key.Delete && e.OriginalSource is System.Windows.Controls.DataGridCell)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The explicit cast throws if the data context is not an AddressbookDialogViewModel.
        /// </summary>
        private void CheckSelectedIfNoneCheckedAndClose()
        {
            ((AddressbookDialogViewModel)this.DataContext).CheckSelectedIfNoneCheckedCommand.Execute();
            this.DialogResult = true;
            this.Close();
        }
    }
}
