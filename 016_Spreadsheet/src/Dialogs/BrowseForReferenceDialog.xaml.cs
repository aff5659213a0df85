/*
 * Runs a reference picker around a formula text box. While the dialog is open, the text in
 * Browser.txtBox and its caret position are mirrored into the spreadsheet's select-reference mode
 * through ExcelLib.EnterSelectRefMode. The global ReferencePicked, ReferenceReplaced and
 * ReferenceChanged events splice formatted reference text back into BrowserText at a given
 * position. The _in_reference_replace flag stops the text box's TextChanged and SelectionChanged
 * handlers from re-entering select mode while the dialog itself rewrites the text. Global
 * subscriptions are added on Loaded and removed on Closed, which also leaves select mode.
 */
using ExcelLibInterop;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Dialogs;

/// <summary>
/// Interaction logic for BrowseForReferenceDialog.xaml
/// </summary>
public partial class BrowseForReferenceDialog : DialogWindow2, System.ComponentModel.INotifyPropertyChanged
{
	/// <summary>
	/// Raised while a pick, replace or change handler writes BrowserText and the caret, so
	/// TxtBox_TextChanged and TxtBox_SelectionChanged skip their EnterSelectRefMode call.
	/// </summary>
	bool _in_reference_replace = false;
	string original_text;                      // restored when Escape is pressed

	internal BrowseForReferenceMode RefMode { get; set; }
	internal bool Use3DReferences { get; set; }
	public string InitialSheetName { get; internal set; }

	string _browserText;
	public string BrowserText {
		get
		{
			return _browserText;
		}
		set
		{
			if (value != _browserText) {
				_browserText = value;
				RaisePropertyChanged("BrowserText");
			}
		}
	}

	/// <summary>
	/// Starts true, so every way of closing other than Return or the command binding reports a
	/// cancelled dialog.
	/// </summary>
	internal bool Cancelled { get; set; } = true;
	internal bool ResolveNames { get; set; } = true;

	public BrowseForReferenceDialog(BrowseForReferenceMode mode)
	{
		InitializeComponent();
		GlobalControlEvents.OnBrowseForArgStarting(this, EventArgs.Empty);
		RefMode = mode;
		// Name substitution is off only for AbsoluteFull; GetRefText also returns that mode's
		// address without going through RangeNameOrAddress.
		ResolveNames = (mode != BrowseForReferenceMode.AbsoluteFull);

		Closed += BrowseForReferenceDialog_Closed;
		Loaded += BrowseForReferenceDialog_Loaded;
		LayoutUpdated += BrowseForReferenceDialog_LayoutUpdated;
		GlobalControlEvents.OnBrowseForArgStarted(this, EventArgs.Empty);
	}

	void BrowseForReferenceDialog_LayoutUpdated(object sender, EventArgs e)
	{
		// Waits for the first layout pass with a real height, pins MaxHeight to it so the window
		// cannot grow taller afterwards, then unsubscribes so this happens once.
		if (this.ActualHeight != 0) {
			MaxHeight = this.ActualHeight;
			LayoutUpdated -= BrowseForReferenceDialog_LayoutUpdated;
		}
	}

	void BrowseForReferenceDialog_Loaded(object sender, RoutedEventArgs e)
	{
		// These three handlers are removed again in BrowseForReferenceDialog_Closed; subscribing
		// here ties them to a loaded window.
		GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
		GlobalControlEvents.ReferencePicked += OnReferencePicked;
		GlobalControlEvents.ReferenceChanged += OnReferenceChanged;

		// Captured before the "=" default is applied, so Escape on an initially empty dialog
		// restores the empty text, not "=".
		original_text = BrowserText;
		if (string.IsNullOrEmpty(BrowserText))
			BrowserText = "=";

		// Puts the caret at the end of the text; a null Text gives position 0.
		Browser.txtBox.SelectionStart = Browser.txtBox.Text?.Length ?? 0;
		Browser.txtBox.TextChanged += TxtBox_TextChanged;
		Browser.txtBox.SelectionChanged += TxtBox_SelectionChanged;
		Browser.txtBox.KeyDown += TxtBox_KeyDown;

		ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(),
			Is3DReferenceMode(), ResolveNames);

	}

	void TxtBox_SelectionChanged(object sender, RoutedEventArgs e)
	{
		if (!_in_reference_replace)
			ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(), Is3DReferenceMode(), ResolveNames);
	}

	/// <summary>
	/// Return the range address or the range name
	/// </summary>
	/// <param name="range"></param>
	/// <param name="address">The range address</param>
	/// <param name="sheetName"></param>
	string RangeNameOrAddress(ExcelRange range, string address, string sheetName)
	{
		string result = address;

		// With names off, the address form chosen by GetRefText is returned unchanged.
		if (!ResolveNames)
			return result;

		// The lookup always uses the absolute full address, whatever form was passed in; a found
		// name replaces that address entirely.
		string name = ViewModelsFactory.DocumentViewModel.GetNameForAddress(range.AbsoluteFullAddress);
		if (!string.IsNullOrEmpty(name))
			result = name;

		return result;
	}

	[SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Interface")]
	string GetRefText(TableSelection selection, string sheetName)
	{
		// Full sheet-qualified form is used in 3D mode or when the pick is on another sheet.
		// Example: InitialSheetName "Sheet1", pick on "Sheet2" gives useFullRef true; an empty
		// sheetName with Use3DReferences set makes actualSheet "Sheet1".
		bool useFullRef = Use3DReferences || (!string.IsNullOrEmpty(sheetName) && sheetName != InitialSheetName);
		string actualSheet = useFullRef && string.IsNullOrEmpty(sheetName) ? InitialSheetName : sheetName;

		using ExcelRange range = new(selection);

		switch (RefMode) {
			case BrowseForReferenceMode.Relative:
				// relative reference
				if (useFullRef)
					return RangeNameOrAddress(range, range.FullAddress, actualSheet);
				else
					return RangeNameOrAddress(range, range.Address, actualSheet);
			case BrowseForReferenceMode.AbsoluteFull:
				// absolute reference
				return range.AbsoluteFullAddress;
			case BrowseForReferenceMode.Absolute:
				if (useFullRef)
					return RangeNameOrAddress(range, range.AbsoluteFullAddress, actualSheet);
				else
					return RangeNameOrAddress(range, range.AbsoluteAddress, actualSheet);
			default:
				// Any mode value outside the three handled cases throws.
				throw new NotImplementedException();
		}
	}

	bool UsesAbsoluteReferences()
	{
		return RefMode == BrowseForReferenceMode.AbsoluteFull || RefMode == BrowseForReferenceMode.Absolute;
	}

	bool Is3DReferenceMode()
	{
		return Use3DReferences || RefMode == BrowseForReferenceMode.AbsoluteFull;
	}

	void OnReferencePicked(object sender, ReferencePickedArgs args)
	{
		_in_reference_replace = true;
		string newStr = BrowserText;
		// A Pos or Length of -1 means use the text box's current selection. Example: text "=SUM("
		// with the caret at 5 and nothing selected gives pos 5 and len 0, so the reference is
		// appended.
		int pos = (args.Pos > -1) ? args.Pos : Browser.txtBox.SelectionStart;
		int len = (args.Length > -1) ? args.Length : Browser.txtBox.SelectionLength;
		string newText = GetRefText(args.sel, args.SheetName);
		// Math.Min limits the removal to the characters after pos, so a length running past the
		// end removes only the tail.
		newStr = newStr.Remove(pos, Math.Min(newStr.Length - pos, len));
		newStr = newStr.Insert(pos, newText);

		int selStart = pos + newText.Length;

		// Select mode learns the new text and caret at once, while the text box itself is updated
		// later on the dispatcher.
		ExcelLib.EnterSelectRefMode(newStr, InitialSheetName, selStart, true, UsesAbsoluteReferences(),
			Is3DReferenceMode(), ResolveNames);

		// Queued at DataBind priority. The callback raises the flag again and clears it only at
		// its end, so its own text and caret changes do not call EnterSelectRefMode.
		Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind,
			new Action(() =>
			{
				_in_reference_replace = true;
				BrowserText = newStr;

				Browser.txtBox.SelectionStart = pos + newText.Length;
				Browser.txtBox.SelectionLength = 0;

				Keyboard.Focus(Browser.txtBox);
				_in_reference_replace = false;
			}
		));
	}

	private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
	{
		// Same splice as OnReferencePicked, but done synchronously using the event's pos and
		// length, with no fallback to the current selection.
		_in_reference_replace = true;
		string newStr = BrowserText;
		string newText = GetRefText(args.sel, args.SheetName);
		newStr = newStr.Remove(args.pos, Math.Min(newStr.Length - args.pos, args.length));
		newStr = newStr.Insert(args.pos, newText);
		BrowserText = newStr;
		Browser.txtBox.SelectionStart = args.pos + newText.Length;
		Browser.txtBox.SelectionLength = 0;

		ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(),
			Is3DReferenceMode(), ResolveNames);
		Keyboard.Focus(Browser.txtBox);
		_in_reference_replace = false;
	}

	private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
	{
		_in_reference_replace = true;
		// Splices the text like OnReferenceReplaced, but refreshes RefSelectionViewModel instead
		// of re-entering select mode. Any exception is swallowed, and the flag is still cleared
		// afterwards.
		try {
			string newStr = BrowserText;
			string newText = GetRefText(args.sel, args.SheetName);
			newStr = newStr.Remove(args.pos, Math.Min(newStr.Length - args.pos, args.length));
			newStr = newStr.Insert(args.pos, newText);
			BrowserText = newStr;
			Browser.txtBox.SelectionStart = args.pos + newText.Length;
			Browser.txtBox.SelectionLength = 0;
			Spreadsheet.ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
		} catch { }
		_in_reference_replace = false;
	}

	private void BrowseForReferenceDialog_Closed(object sender, EventArgs e)
	{
		GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
		GlobalControlEvents.ReferencePicked -= OnReferencePicked;
		GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
		GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
		GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);
		// Return and the command binding already call QuitSelectRefMode before Close, so on those
		// paths it runs twice.
		ExcelLib.QuitSelectRefMode();
	}

	private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
		ExcelLib.QuitSelectRefMode();
		// Same finish sequence as the Return key: the formula is normalised with FixFormulaString
		// and Cancelled is cleared.
		BrowserText = ExcelLib.FixFormulaString(BrowserText);
		Cancelled = false;
		Close();
	}

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	private void TxtBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
	{
		if (!_in_reference_replace)
			ExcelLib.EnterSelectRefMode(BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(), Is3DReferenceMode(), ResolveNames);
	}

	private void TxtBox_KeyDown(object sender, KeyEventArgs e)
	{
		switch (e.Key) {
			case Key.Return:
				e.Handled = true;
				GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
				ExcelLib.QuitSelectRefMode();
				BrowserText = ExcelLib.FixFormulaString(BrowserText);
				Cancelled = false;
				Close();
				break;
			case Key.Escape:
				e.Handled = true;
				// Escape restores the text captured on load and closes with Cancelled still true.
				BrowserText = original_text;
				Close();
				break;
		}
	}

	private void RaisePropertyChanged(string name)
	{
		PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
	}
}
