/*
 * Shows a tabbed cell-format dialog for the current selection, built from a Format value. Each
 * page's view model is seeded from that Format, and the number page is set up directly on its
 * control. On OK, the number format is checked first. A new Format is then built from the page
 * results and applied through ExcelLib.ApplySelectionFormat, together with any inner borders. If a
 * merge is requested and ExcelLib.isEmptyForMerge returns false, the user must confirm before
 * anything is applied.
 */
using ExcelLibInterop;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.Controls;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using System.Windows;

namespace Spreadsheet.Dialogs;

public partial class FormatCellsDialog : DialogWindow2
{
	private Format data;

	/// <summary>
	/// Static, so the value is shared by all instances. Only the page-taking constructor sets it;
	/// the single-argument constructor leaves it as it was.
	/// </summary>
	public static int ActivePage { get; set; }

	public FormatCellsDialog(Format selection, int page)
	{
		CommonInit(selection);
		// Must come after CommonInit, because InitializeComponent creates tab_control.
		tab_control.SelectedIndex = page;
		ActivePage = page;
	}

	private void CommonInit(Format selection)
	{
		// Runs first, because the page controls assigned below exist only after the markup is
		// loaded.
		InitializeComponent();

		// Keeps the incoming Format; okButton_Click later replaces this field with a newly built
		// Format.
		data = selection;

		FontFormatDialog.DataContext = new FontControlViewModel(data, false);
		AlignmentDialog.DataContext = new AlignmentControlViewModel(data);
		BorderFormatDialog.DataContext = new BordersPageViewModel(data, false);
		FillFormatDialog.DataContext = new FillPageViewModel(data, true);
		ProtectionFormatDialog.DataContext = new CellProtectionDialogViewModel(data);

		NumberFormatDialog.InitModal();
		NumberFormatDialog.NumberFormat = data.NumberFormat;
	}
	public FormatCellsDialog(Format selection)
	{
		CommonInit(selection);
	}

	private void cancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
		e.Handled = true;
	}

	/// <summary>
	/// Replaces each null inner, outer or diagonal border with its own clone of an Empty-style
	/// border. It creates the Borders container if it is missing, so every side ends up non-null.
	/// Existing borders are left as they are.
	/// </summary>
	private void FixBorders(Format data, ref Border innerH, ref Border innerV)
	{
		Border standard = new Border();
		standard.Style = EBorderStyle.Empty;

		if (innerH is null)
			innerH = standard.Clone();

		if (innerV is null)
			innerV = standard.Clone();

		if (data.Borders is null)
			data.Borders = new Borders();

		if (data.Borders.Top is null)
			data.Borders.Top = standard.Clone();

		if (data.Borders.Left is null)
			data.Borders.Left = standard.Clone();

		if (data.Borders.Right is null)
			data.Borders.Right = standard.Clone();

		if (data.Borders.Bottom is null)
			data.Borders.Bottom = standard.Clone();

		if (data.Borders.DiagonalLeft is null)
			data.Borders.DiagonalLeft = standard.Clone();

		if (data.Borders.DiagonalRight is null)
			data.Borders.DiagonalRight = standard.Clone();
	}

	private void okButton_Click(object sender, RoutedEventArgs e)
	{
		// Because of short-circuiting, ConfirmFormatFits runs only if ConfirmFormatAccepted
		// passed. If either check fails, the dialog stays open and nothing is applied.
		if (!NumberFormatDialog.ConfirmFormatAccepted() || !NumberFormatDialog.ConfirmFormatFits())
		{
			e.Handled = true;
			return;
		}

		// Font, alignment and protection are always copied in. The number format, borders and fill
		// are copied only when their page reports a change, and stay unset otherwise.
		data = new Format();

		data.Font = (FontFormatDialog.DataContext as FontControlViewModel).Result;
		data.Alignment = (AlignmentDialog.DataContext as AlignmentControlViewModel).Result;

		if (NumberFormatDialog.IsModified)
			data.NumberFormat = NumberFormatDialog.NumberFormat;


		BordersPageViewModel bordersVm = (BorderFormatDialog.DataContext as BordersPageViewModel);

		// These stay null unless the border page was modified, and are then passed as null to
		// ApplySelectionFormat.
		Border innerH = null;
		Border innerV = null;

		if (bordersVm.IsModified)
		{
			data.Borders = bordersVm.OutsideBorders;
			innerH = bordersVm.InnerHBorder;
			innerV = bordersVm.InnerVBorder;
		}

		FillPageViewModel fillVm = FillFormatDialog.DataContext as FillPageViewModel;

		if (fillVm is not null && fillVm.IsModified)
		{
			data.Pattern = fillVm.Result;
		}

		data.Protection = (ProtectionFormatDialog.DataContext as CellProtectionDialogViewModel).GetData();

		bool ok = true;
		// Merge is nullable. Only an explicit true can trigger the prompt, and choosing Cancel
		// leaves ok false, so the dialog stays open unchanged.
		if (data.Alignment?.Merge != null)
		{
			if (data.Alignment.Merge.Value && ExcelLib.isEmptyForMerge() == false)
			{
				ok = MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.AlertMsg_WillMergeCells, MiraLor.EldaNix.ApplicationName, MiraLor.GaldeTixButton.OKCancel) == MiraLor.GaldeTixResult.OK;
			}
		}

		if (ok)
		{
			ExcelLib.ApplySelectionFormat(data, innerH, innerV);

			if (data.Alignment != null)
			{
				// Any Merge value, true or false, raises the selection-changed event, so views
				// refresh after merging or unmerging.
				if (data.Alignment.Merge.HasValue)
				{
					EventSources.GlobalControlEvents.OnSelectionChanged(this, new EventSources.SelectionChangedEventArgs(true, true));
				}
			}

			Close();
			// The ribbon's last-used locale is updated only for a modified number or date-time
			// format that carries a locale.
			if (NumberFormatDialog.IsModified && (NumberFormatDialog.NumberFormat.Type == EFormatTypes.eFormatNumber || NumberFormatDialog.NumberFormat.Type == EFormatTypes.eFormatDateTime) && NumberFormatDialog.NumberFormat.UIData.Locale != null)
			{
				ViewModelsFactory.NumberFormatRibbonViewModel.LastUsedLocale = NumberFormatDialog.NumberFormat.UIData.Locale.Value;
			}
		}

		// Set on every path, including a declined merge where the dialog remains open.
		e.Handled = true;
	}
}
