/*
 * Hosts a conditional-rule editor whose view model arrives through DataContext, and can step aside
 * so the user can browse cells for a rule argument. The browse command snapshots the window
 * geometry, the DataContext and the text of Arg1 or Arg2. It then sets DialogService flags and
 * closes with a false result. StoreState hands that snapshot out, and RestoreState puts it back
 * into a fresh dialog.
 */
using QuareFen.Wpf.Dialogs;
using Spreadsheet.Services;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Dialogs
{
	public partial class HighlightCellRulesDialog : DialogWindow2, IStatefulDialog
	{
		public HighlightCellRulesDialog()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Null until the browse command runs; RestoreState clears it again once the restored text
		/// is written back.
		/// </summary>
		private CommonBrowseForRefsState stored_state;

		#region IStatefulDialog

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
				(DataContext as ViewModels.Dialogs.EditConditionalRuleDialogViewModel)?.SetupCommandBindings(CommandBindings);

				Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Normal,
					(Action)(() =>
					{
						// Any name other than "Arg1" is treated as Arg2, mirroring how the text
						// was captured.
						if (old_state.PrivateData["ArgName"] as string == "Arg1")
						{
							Content_Control.Arg1.Text = old_state.FieldText;
						}
						else
						{
							Content_Control.Arg2.Text = old_state.FieldText;
						}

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

		#endregion

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// CanApplyChanges is looked up by reflection. If the view model has no such property,
			// OK proceeds; if the property is false, the dialog stays open.
			PropertyInfo confirm = this.DataContext.GetType().GetProperty("CanApplyChanges");
			if (confirm != null)
			{
				if (!(bool)confirm.GetValue(this.DataContext))
				{
					return;
				}
			}

			this.DialogResult = true;
		}

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			stored_state = new CommonBrowseForRefsState();
			stored_state.WindowRect.Y = Top;
			stored_state.WindowRect.X = Left;
			stored_state.WindowRect.Width = Width;
			stored_state.WindowRect.Height = Height;
			stored_state.Title = Title;
			stored_state.DataContext = DataContext;
			stored_state.FieldText = e.Parameter as string == "Arg1" ? Content_Control.Arg1.Text : Content_Control.Arg2.Text;
			stored_state.PrivateData.Add("ArgName", e.Parameter);

			DialogService.WantsBrowseForArgs = true;
			DialogService.BrowseForArgsMode = BrowseForReferenceMode.Absolute;
			// Closing with false, after the DialogService flags are set, is what hands control to
			// reference browsing.
			base.DialogResult = false;
		}
	}
}
