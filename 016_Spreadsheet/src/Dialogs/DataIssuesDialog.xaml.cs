/*
 * Shows a data-issues view model as the dialog's data context and closes the dialog with a true
 * result when the view model raises Done.
 */
using System;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for DataIssuesDialog.xaml
	/// </summary>
	public partial class DataIssuesDialog : DialogWindow2
    {
        public DataIssuesDialog(DataIssuesViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.Done += OnDone;
            // Unhooking on close means a later Done cannot reach a window that has already shut.
            Closed += (_, _) => viewModel.Done -= OnDone;
        }

        private void OnDone(object sender, EventArgs e)
        {
            DialogResult = true;
        }
    }
}
