/*
 * Code-behind for a name-editing dialog that can close itself so the user can pick a cell
 * reference, then reopen with its earlier layout and text. The browse command copies the window
 * bounds, title, data context and reference field into stored_state, sets two flags on
 * DialogService and closes with false. StoreState hands that snapshot out, and RestoreState
 * applies one back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for NameDialog.xaml
	/// </summary>
	public partial class NameDialog : DialogWindow2, IStatefulDialog
	{
		CommonBrowseForRefsState stored_state;

		public NameDialog()
		{
			InitializeComponent();
		}

		#region IStatefulDialog Members

		public bool RestoreState(object state, bool? ret)
		{
			CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
			if (old_state != null)
			{
				Top = old_state.WindowRect.Top;
				Left = old_state.WindowRect.Left;
				Width = old_state.WindowRect.Width;
				Height = old_state.WindowRect.Height;
				DataContext = old_state.DataContext;
				// The field text is applied on a later dispatcher pass rather than immediately.
				// stored_state is cleared in that same pass, so StoreState returns null from then
				// on.
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
				{
					content.Reference.Text = old_state.FieldText;
					stored_state = null;
				}));
				return true;
			}
			return false;
		}

		public object StoreState()
		{
			return stored_state;
		}

		#endregion

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			stored_state = new CommonBrowseForRefsState();
			stored_state.WindowRect.Y = this.Top;
			stored_state.WindowRect.X = this.Left;
			stored_state.WindowRect.Width = this.Width;
			stored_state.WindowRect.Height = this.Height;
			stored_state.Title = this.Title;
			stored_state.DataContext = this.DataContext;
			stored_state.FieldText = content.Reference.Text;

			Spreadsheet.Services.DialogService.BrowseForArgsMode = BrowseForReferenceMode.AbsoluteFull;
			Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
			this.DialogResult = false;
		}

	}
}
