/*
 * Picks a destination range for imported text and can step aside so the user can browse cells. The
 * browse command records which field started it, saves the window geometry, DataContext and field
 * text, then closes with false in AbsoluteFull mode. RestoreState reapplies them and writes the
 * browsed text back into that field.
 */
using QuareFen.Wpf.Dialogs;
using System;
using System.Windows;
using System.Windows.Input;
using Spreadsheet.Controls;
using Spreadsheet.Services;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for ImportTextDataDestinationDialog.xaml
	/// </summary>
	public partial class ImportTextDataDestinationDialog : DialogWindow2, IStatefulDialog
	{
		public ImportTextDataDestinationDialog()
		{
			InitializeComponent();
		}

		private void OkClicked(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		#region IStatefulDialog

		CommonBrowseForRefsState stored_state = null;

		/// <summary>
		/// Name of the browse field being edited; it is the key BrowseFieldById resolves.
		/// </summary>
		string active_edit_name = null;

		public bool RestoreState(object state, bool? ret)
		{
			var old_state = state as CommonBrowseForRefsState;
			if (old_state != null)
			{
				Top = old_state.WindowRect.Top;
				Left = old_state.WindowRect.Left;
				Width = old_state.WindowRect.Width;
				Height = old_state.WindowRect.Height;
				DataContext = old_state.DataContext;
				active_edit_name = old_state.PrivateData["Control"] as string;

				Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Normal,
					(Action)(() =>
					{
						string text = old_state.FieldText;
						// Drops a leading '=', so "=$A$1" goes into the field as "$A$1". An empty
						// string is left as it is.
						if (text.Length > 0 && text[0] == '=')
						{
							text = text.Substring(1);
						}
						BrowseFieldById(active_edit_name).Text = text;
						stored_state = null;
					})
				);

				return true;
			}
			return false;
		}

		public object StoreState()
		{
			return stored_state;
		}

		/// <summary>
		/// Only "DestinationRange" maps to a control; any other id returns null.
		/// </summary>
		internal EditWithBrowseCells BrowseFieldById(string id)
		{
			switch (id)
			{
				case "DestinationRange":
					return DestinationRange;
			}
			return null;
		}

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			active_edit_name = e.Parameter as string;
			stored_state = new CommonBrowseForRefsState();
			stored_state.PrivateData.Add("Control", active_edit_name);
			stored_state.WindowRect.Y = Top;
			stored_state.WindowRect.X = Left;
			stored_state.WindowRect.Width = Width;
			stored_state.WindowRect.Height = Height;
			stored_state.Title = Title;
			stored_state.DataContext = DataContext;
			stored_state.FieldText = BrowseFieldById(active_edit_name).Text;

			// Unlike the rule dialog's Absolute mode, this asks for AbsoluteFull references.
			DialogService.BrowseForArgsMode = BrowseForReferenceMode.AbsoluteFull;
			DialogService.WantsBrowseForArgs = true;
			base.DialogResult = false;
		}

		#endregion
	}
}
