/*
 * Runs a text box in which the user builds a reference or formula string while the spreadsheet is
 * in reference-selection mode through ExcelLib. On Loaded the dialog subscribes to the global
 * ReferencePicked, ReferenceReplaced and ReferenceChanged events. Each of these splices the text
 * for the selected range into BrowserText at a given position and moves the caret after it. Typing
 * or moving the caret re-enters selection mode with the current text and caret, so the library
 * knows where the next pick goes. Enter or the OK command normalizes the text, clears Cancelled
 * and closes. Escape or Cancel restores the text seen at load, and closing unsubscribes the global
 * handlers and leaves selection mode.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using Spreadsheet.EventSources;
using ExcelLibInterop;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Dialog which lets the user pick a cell reference.
    /// </summary>
    public partial class BrowseForReferenceDialogEx : QuareFen.Wpf.Dialogs.DialogWindow2, INotifyPropertyChanged
    {
        /// <summary>
        /// Set while the dialog itself rewrites the text or caret, so the TextChanged and
        /// SelectionChanged handlers do not call EnterSelectRefMode with a half-updated text or
        /// position.
        /// </summary>
        private bool _in_reference_replace = false;
        internal BrowseForReferenceMode RefMode { get; set; }
        internal bool Use3DReferences { get; set; }
        /// <summary>
        /// Text captured in Loaded before any "=" is added; CancelChanges puts it back.
        /// </summary>
        private string original_text;


        private string _browserText;
        public string InitialSheetName { get; internal set; }
        /// <summary>
        /// Starts true and only CommitChanges sets it false, so closing by Escape, Cancel or the
        /// window frame reports a cancel.
        /// </summary>
        internal bool Cancelled { get; set; } = true;
        /// <summary>
        /// The constructor sets this false for AbsoluteFull mode, so RangeNameOrAddress then
        /// returns the plain address instead of a defined name.
        /// </summary>
        internal bool ResolveNames { get; set; } = true;

        public bool IsBrowseButtonVisible
        {
            get { return (bool)GetValue(IsBrowseButtonVisibleProperty); }
            set { SetValue(IsBrowseButtonVisibleProperty, value); }
        }

        public string BrowserText
        {
            get { return _browserText; }
            set
            {
                if (value != _browserText)
                {
                    _browserText = value;
                    RaisePropertyChanged("BrowserText");
                    // Makes WPF re-query CanExecute, so the OK command enables or disables as the
                    // text moves away from or back to "=".
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsBrowseButtonVisibleProperty = DependencyProperty.Register(nameof(IsBrowseButtonVisible), typeof(bool), typeof(BrowseForReferenceDialogEx), new PropertyMetadata(true));

        public event PropertyChangedEventHandler PropertyChanged;

        #region command

        ICommand _okCommand = null;

        public ICommand OkCommand
        {
            get
            {
                // Created once on first access; executing commits, and availability comes from
                // CanExecuteOkCommand.
                if (_okCommand == null)
                    _okCommand = new MiraLor.DelegateCommand(arg => CommitChanges(arg), arg => CanExecuteOkCommand());
                return _okCommand;
            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// The constructor of BrowseForReferenceDialog.
        /// </summary>
        public BrowseForReferenceDialogEx(BrowseForReferenceMode mode)
        {
            InitializeComponent();
            GlobalControlEvents.OnBrowseForArgStarting(this, EventArgs.Empty);
            RefMode = mode;
            // AbsoluteFull mode writes raw absolute full addresses and never substitutes names.
            ResolveNames = (mode != BrowseForReferenceMode.AbsoluteFull);

            // Closed undoes the global subscriptions that Loaded adds.
            Closed += BrowseForReferenceDialogEx_Closed;
            Loaded += BrowseForReferenceDialogEx_Loaded;
            LayoutUpdated += BrowseForReferenceDialogEx_LayoutUpdated;
            GlobalControlEvents.OnBrowseForArgStarted(this, EventArgs.Empty);
        }

        #endregion

        private void BrowseForReferenceDialogEx_LayoutUpdated(object sender, EventArgs e)
        {
            // This is only required because of timing with the notification - the Dialog gets DataContext
            // assigned AFTER the window is Loaded, and thus Browser properties difine the Height of it
            if (ActualHeight == 0)
            {
                return;
            }
            // After the first layout pass with a measured height, that height is fixed as the
            // maximum and the handler detaches, so this happens once.
            MaxHeight = ActualHeight;
            LayoutUpdated -= BrowseForReferenceDialogEx_LayoutUpdated;
        }

        private void BrowseForReferenceDialogEx_Loaded(object sender, RoutedEventArgs e)
        {
            GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked += OnReferencePicked;
            GlobalControlEvents.ReferenceChanged += OnReferenceChanged;

            // Saved before the "=" default below, so cancelling an empty dialog restores the empty
            // text.
            original_text = BrowserText;
            if (String.IsNullOrEmpty(BrowserText))
            {
                // An empty reference starts as "=", which CanExecuteOkCommand still treats as
                // nothing to commit.
                BrowserText = "=";
            }

            Browser.txtBox.TextChanged += TxtBox_TextChanged;
            Browser.txtBox.SelectionChanged += TxtBox_SelectionChanged;
            Browser.txtBox.KeyDown += TxtBox_KeyDown;
            // Hands the library the current text, caret position and the mode flags, so a click on
            // a cell can be placed at the caret.
            ExcelLib.EnterSelectRefMode(this.BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(), Is3DReferenceMode(), ResolveNames);
        }

        private void TxtBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Ignores caret moves caused by the dialog's own splicing.
            if (!_in_reference_replace)
                ExcelLib.EnterSelectRefMode(this.BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(), Is3DReferenceMode(), ResolveNames);
        }

        private string RangeNameOrAddress(ExcelRange range, string address, string sheetName)
        {
            // Returns the given address unless ResolveNames is on and the document has a name for
            // the range's absolute full address, in which case the name wins; sheetName is not
            // used here.
            string result = address;
            if (!ResolveNames)
                return result;

            string name = ViewModels.ViewModelsFactory.DocumentViewModel.GetNameForAddress(range.AbsoluteFullAddress);
            if (!String.IsNullOrEmpty(name))
                result = name;
            return result;
        }

        private string GetRefText(TableSelection selection, string sheetName)
        {
            // A sheet prefix is used when 3D references are forced or when the pick names a sheet
            // other than InitialSheetName. For example, with InitialSheetName "Sheet1" a pick on
            // "Sheet2" sets it true, while a pick with an empty sheet name and Use3DReferences off
            // leaves it false.
            bool useSheetName = (Use3DReferences || (!String.IsNullOrEmpty(sheetName) && sheetName != InitialSheetName));

            string outputSheetName = (useSheetName && String.IsNullOrEmpty(sheetName)) ? InitialSheetName : sheetName;

            // The ExcelRange is disposed once the address string has been read.
            using (ExcelRange range = new ExcelRange(selection))
            {
                switch (RefMode)
                {
                    case BrowseForReferenceMode.Relative:
                        if (useSheetName)
                            return RangeNameOrAddress(range, range.FullAddress, outputSheetName);
                        else
                            return RangeNameOrAddress(range, range.Address, outputSheetName);

                    // Returns the absolute full address regardless of useSheetName or
                    // ResolveNames.
                    case BrowseForReferenceMode.AbsoluteFull:
                        return range.AbsoluteFullAddress;

                    case BrowseForReferenceMode.Absolute:
                        if (useSheetName)
                            return RangeNameOrAddress(range, range.AbsoluteFullAddress, outputSheetName);
                        else
                            return RangeNameOrAddress(range, range.AbsoluteAddress, outputSheetName);

                    default:
                        // Any other enum value throws.
                        throw new ArgumentOutOfRangeException(nameof(RefMode));
                }
            }
        }

        private bool UsesAbsoluteReferences()
        {
            // Both absolute modes count as absolute.
            return ((RefMode == BrowseForReferenceMode.AbsoluteFull) || (RefMode == BrowseForReferenceMode.Absolute));
        }

        private bool Is3DReferenceMode()
        {
            // AbsoluteFull is always treated as 3D, even with Use3DReferences off.
            return Use3DReferences || RefMode == BrowseForReferenceMode.AbsoluteFull;
        }

        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            _in_reference_replace = true;
            //used for mouse click on cell
            string txt = this.BrowserText;

            // A negative Pos or Length means "use the text box's current selection". For example,
            // Pos -1 with the caret at 1 and nothing selected inserts at 1 and replaces nothing.
            int selection_start = args.Pos > -1 ? args.Pos : Browser.txtBox.SelectionStart;
            int length = args.Length > -1 ? args.Length : Browser.txtBox.SelectionLength;
            string newText = GetRefText(args.sel, args.SheetName);

            // Math.Min clips the length to the remaining text so an overlong length cannot throw.
            // For example, "=A1" with start 1 and length 5 removes 2 characters, leaving "=";
            // inserting "B2" gives "=B2" with the caret at 3.
            txt = txt.Remove(selection_start, Math.Min(txt.Length - selection_start, length));
            txt = txt.Insert(selection_start, newText);

            int newSelectionStart = selection_start + newText.Length;

            // Selection mode is told about the new text and caret before the text box itself
            // changes.
            ExcelLib.EnterSelectRefMode(txt, InitialSheetName, newSelectionStart, true, UsesAbsoluteReferences(), Is3DReferenceMode(), ResolveNames);
            // The text box update is deferred to the dispatcher at DataBind priority; the flag
            // stays true from the top of this method until the callback has finished, so change
            // events from these assignments are ignored.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                _in_reference_replace = true;
                this.BrowserText = txt;
                Browser.txtBox.SelectionStart = selection_start + newText.Length;
                Browser.txtBox.SelectionLength = 0;
                Keyboard.Focus(Browser.txtBox);
                _in_reference_replace = false;
            }));
        }

        /// <summary>
        /// Unlike OnReferencePicked, this uses args.pos and args.length directly and updates the
        /// text box at once.
        /// </summary>
        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            _in_reference_replace = true;
            //used for mouse click on cell
            string txt = this.BrowserText;

            string newText = GetRefText(args.sel, args.SheetName);

            // The same clipping as in OnReferencePicked keeps Remove within the text.
            txt = txt.Remove(args.pos, Math.Min(txt.Length - args.pos, args.length));
            txt = txt.Insert(args.pos, newText);

            this.BrowserText = txt;
            Browser.txtBox.SelectionStart = args.pos + newText.Length;
            Browser.txtBox.SelectionLength = 0;
            // Runs after the text box update, so the library receives the caret position just set.
            ExcelLib.EnterSelectRefMode(this.BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(), Is3DReferenceMode(), ResolveNames);

            Keyboard.Focus(Browser.txtBox);
            _in_reference_replace = false;
        }

        /// <summary>
        /// Works like OnReferenceReplaced but refreshes RefSelectionViewModel instead of
        /// re-entering selection mode; exceptions are swallowed, so the flag is reset either way.
        /// </summary>
        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            _in_reference_replace = true;
            try
            {
                string txt = this.BrowserText;

                string newText = GetRefText(args.sel, args.SheetName);

                txt = txt.Remove(args.pos, Math.Min(txt.Length - args.pos, args.length));
                txt = txt.Insert(args.pos, newText);

                this.BrowserText = txt;
                Browser.txtBox.SelectionStart = args.pos + newText.Length;
                Browser.txtBox.SelectionLength = 0;
                ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            }
            catch
            { }
            _in_reference_replace = false;
        }

        private void BrowseForReferenceDialogEx_Closed(object sender, EventArgs e)
        {
            // Dialog was closed, unregister its event handlers.
            GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;

            // The finishing event is raised with the closing sender, then the finished event with
            // this dialog.
            GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
            GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);

            ExcelLib.QuitSelectRefMode();
        }

        #region commands
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command binding path commits the same way as Enter and the OK command.
            CommitChanges(sender);
        }
        #endregion commands

        private void TxtBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Only edits typed by the user reach the library.
            if(!_in_reference_replace)
                ExcelLib.EnterSelectRefMode(this.BrowserText, InitialSheetName, Browser.txtBox.SelectionStart, true, UsesAbsoluteReferences(), Is3DReferenceMode(), ResolveNames);
        }

        private void TxtBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter commits and Escape cancels; both are marked handled so the keys go no further,
            // while other keys pass through.
            switch (e.Key)
            {
                case Key.Enter:
                    e.Handled = true;
                    CommitChanges(sender);
                    break;
                case Key.Escape:
                    e.Handled = true;
                    CancelChanges(sender);
                    break;
            }
        }

        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private bool CanExecuteOkCommand()
        {
            // Text that is empty or just "=" keeps OK disabled.
            return !String.IsNullOrEmpty(BrowserText) && BrowserText != "=";
        }

        private void CommitChanges(object sender)
        {
            // Selection mode is left and the text is normalized before Cancelled is cleared and
            // the window closes, so the caller reads the fixed text afterwards.
            GlobalControlEvents.OnBrowseForArgFinishing(sender, EventArgs.Empty);
            ExcelLib.QuitSelectRefMode();
            BrowserText = ExcelLib.FixFormulaString(BrowserText);
            Cancelled = false;
            Close();
        }

        private void CancelChanges(object sender)
        {
            // Restores the text from load time; Cancelled keeps its initial true value.
            BrowserText = original_text;
            Close();
        }

        private void Cancel_Clicked(object sender, RoutedEventArgs e)
        {
            CancelChanges(sender);
        }
    }
}
