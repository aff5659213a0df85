/*
 * Rich-text box used to edit a cell's content, either as formatted text or as a formula. It
 * converts between the spreadsheet's TextWithFormat runs and a FlowDocument and maps string
 * offsets to document positions. Text, selection and undo callbacks go to the current
 * FormulaBoxEditingBehavior, which is swapped when IsEditingFormula changes. Editing starts on
 * keyboard focus. On focus loss the box applies or cancels and ends editing, unless focus moves to
 * one of a set of ribbon controls. Boxes talk to each other through static GlobalControlEvents and
 * share several static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using System.Windows.Markup;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using QuareFen;
using ExcelApp;
using ViewModels = Spreadsheet.ViewModels;
using Spreadsheet.ViewModels;
using Spreadsheet.Views.FormulaBoxImpl;
using Spreadsheet.Utils;
using Spreadsheet.EventSources;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase : RichTextBoxWithTap
    {
        #region dependecy properties
        /// <summary>
        /// Set by the formula behavior to the partly typed name before the caret; its change
        /// callback does nothing.
        /// </summary>
        public static readonly DependencyProperty FormulaPrefixProperty =
            DependencyProperty.Register(
                "FormulaPrefix",
                typeof(string),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    null,
                    OnFormulaPrefixChanged));

        /// <summary>
        /// Setting this rebuilds the document through TryToUpdateText, which in this class keeps
        /// only the plain text.
        /// </summary>
        public static readonly DependencyProperty TextWithFormatProperty =
            DependencyProperty.Register(
                "TextWithFormat",
                typeof(TextWithFormat),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnTextWithFormatChanged));

        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register(
                "TextDecorations",
                typeof(TextDecorationCollection),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnTextDecorationsChanged));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                "TextWrapping",
                typeof(TextWrapping),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    TextWrapping.NoWrap,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    OnTextWrappingChanged));

        /// <summary>
        /// Mirrors whether the reference-selection key bindings are installed; InitInputBindings
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty AllowKeyboardSelectionProperty =
            DependencyProperty.Register(
                "AllowKeyboardSelection",
                typeof(bool),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    false));

        /// <summary>
        /// DoRecolor does nothing unless this is true.
        /// </summary>
        public static readonly DependencyProperty AllowAutoColoringProperty =
            DependencyProperty.Register(
                "AllowAutoColoring",
                typeof(bool),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    false));

        /// <summary>
        /// Modified content is applied rather than cancelled when editing ends or the sheet
        /// selection moves.
        /// </summary>
        public static readonly DependencyProperty IsModifiedProperty =
            DependencyProperty.Register(
                "IsModified",
                typeof(bool),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    false));

        /// <summary>
        /// Turning this on or off turns the box's undo recording on or off.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register(
                "IsEditing",
                typeof(bool),
                typeof(FormulaBoxBase),
                new FrameworkPropertyMetadata(
                    false,
                    IsEditingPropertyChanged));

        #endregion dependecy properties

        #region dependecy properties accessors
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Shared across boxes because the backing field is static. null means ready, true edit and
        /// false enter. A real change updates the status text and reinstalls key bindings.
        /// </summary>
        protected bool? EditMode
        {
            get
            {
                return _editMode;
            }
            set
            {
                if (value != _editMode)
                {
                    if (!value.HasValue)
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.Resources.OfficeStrings.ReadyStatusText;
                    }
                    else if (value.Value)
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.Resources.OfficeStrings.EditStatusText;
                    }
                    else
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.Resources.OfficeStrings.EnterStatusText;
                    }

                    _editMode = value;
                    setRefernceBindingsBasedOEditMode();
                }
            }
        }

        private void setRefernceBindingsBasedOEditMode()
        {
            // In enter mode (false) the reference-selection bindings are installed so arrow keys
            // pick cells; in edit mode or with no mode only the default bindings apply.
            if (!this.EditMode.HasValue ||
                this.EditMode.Value)
            {
                DeActivateSelectReferenceBindings();
                return;
            }

            ActivateSelectReferenceBindings();
        }

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        public bool AllowKeyboardSelection
        {
            get { return (bool)GetValue(AllowKeyboardSelectionProperty); }
            set { SetValue(AllowKeyboardSelectionProperty, value); }
        }

        public bool AllowAutoColoring
        {
            get { return (bool)GetValue(AllowAutoColoringProperty); }
            set { SetValue(AllowAutoColoringProperty, value); }
        }

        public bool IsModified
        {
            get { return (bool)GetValue(IsModifiedProperty); }
            set { SetValue(IsModifiedProperty, value); }
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public string FormulaPrefix
        {
            get { return (string)GetValue(FormulaPrefixProperty); }
            set { SetValue(FormulaPrefixProperty, value); }
        }

        public TextWithFormat TextWithFormat
        {
            get { return (TextWithFormat)GetValue(TextWithFormatProperty); }
            set { SetValue(TextWithFormatProperty, value); }
        }

        public string SelectedText
        {
            get { return Selection.Text; }
            set { Selection.Text = value; }
        }

        protected bool IsEditingFormula
        {
            get { return _isEditingFormula; }
            set
            {
                // The behavior is swapped only on a real change, so setting the same value keeps
                // the current snapshot.
                if (value != this.IsEditingFormula)
                {
                    _isEditingFormula = value;
                    UpdateEditingBehaviour();
                }
            }
        }

        public int SelectionStart
        {
            // String offset of the selection start, measured as the length of the text from the
            // document start, in the same units as SelectionTracker.
            get { return TextFromStartToSelection(false)?.Length ?? 0; }
        }

        public int SelectionLength
        {
            get
            {
                // Counts TextPointer symbols, which equals characters only while the selection
                // stays inside one run; element boundaries add symbols.
                return Selection.Start.GetOffsetToPosition(Selection.End);
            }

            set
            {
                Selection.Select(Selection.Start, Selection.Start.GetPositionAtOffset(value));
            }
        }

        /// <summary>
        /// While true, text changes are not passed to the behavior and the selection is not
        /// clamped; selection changes call the behavior's UpdateOnUndoRedo instead.
        /// </summary>
        public bool InUndo
        {
            get;
            set;
        }

        /// <summary>
        /// Registered for both preview and bubbling CanExecute. Alignment and the built-in
        /// underline toggle are unavailable here, and bold and italic are unavailable while a
        /// formula is edited; these are marked handled.
        /// </summary>
        private void CanExecuteCommands(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (e.Command == EditingCommands.AlignCenter ||
                e.Command == EditingCommands.AlignLeft ||
                e.Command == EditingCommands.AlignRight ||
                e.Command == EditingCommands.ToggleUnderline ||
                (IsEditingFormula &&
                 (e.Command == EditingCommands.ToggleBold ||
                  e.Command == EditingCommands.ToggleItalic)))
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        }

        #endregion

#region fields

        /// <summary>
        /// Document-to-view colour cache and its reverse, filled by MapColor and cleared when
        /// editing starts and when the theme changes.
        /// </summary>
        protected Dictionary<Color, Color> _docToViewColorMap = new Dictionary<Color, Color>();
        protected Dictionary<Color, Color> _viewToDocColorMap = new Dictionary<Color, Color>();

        protected bool _ignore_protection = false;
        
        protected FunctionArgsPopup functionArgsPopup;
        protected Popup functionsPopup;
        protected ValidationValuesPopup validationValuesPopup;
        protected ToolTip evalPopup;

        /// <summary>
        /// Set on the first keyboard focus of a session and cleared when editing ends. Many
        /// handlers act only while it is true, so code that clears it briefly (RTF paste, context
        /// menu) switches those handlers off.
        /// </summary>
        protected bool _focused = false;
        protected bool _isModifies = false;
        /// <summary>
        /// Static, so shared by every box; true while the box that started a browse is browsing,
        /// which makes sheet changes refresh references.
        /// </summary>
        protected static bool _inBrowse = false;
        /// <summary>
        /// Sheet active when editing started; references are resolved against it, and it is cleared
        /// when editing really ends.
        /// </summary>
        protected static string _initialSheet = string.Empty;
        /// <summary>
        /// Box that most recently gained focus; LastFormulaBoxShouldTakeFocus refocuses it.
        /// </summary>
        protected static object _last_focused = null;

        /// <summary>
        /// Arrow-key move commands and arrow bindings, built by the first instance and shared.
        /// </summary>
        protected static Dictionary<Key, RoutedCommand> _commands;
        protected static Dictionary<KeyValuePair<Key, ModifierKeys>, InputBinding> _arrowBindings;
        /// <summary>
        /// Input bindings present at construction, reinstalled each time the bindings are rebuilt.
        /// </summary>
        protected InputBindingCollection _defaultBindings;

        /// <summary>
        /// Block flags override the wanted flags in the popup update methods.
        /// </summary>
        private bool _functionsPopupIsBlocked = false;
        /// <summary>
        /// Parser shared by the popup logic; callers run CleanState after reading its results.
        /// </summary>
        private ExcelLibInterop.FormulaChecker formulaChecker = new ExcelLibInterop.FormulaChecker();
        private bool _functionsPopupShouldBeVisible = false;
        private bool _evalPopupShouldBeVisible = false;

        private bool _functionsArgPopupShouldBeVisible = false;
        private bool _functionsArgPopupIsBlocked = false;

        /// <summary>
        /// Set while a reference picked or replaced on the sheet is written in, so selection and
        /// text handlers keep reference mode.
        /// </summary>
        private bool _inReferenceReplace = false;
        /// <summary>
        /// Set while the box rewrites its own document (recolour, rebuild); the formula text
        /// handler, autocomplete and ClearColors skip meanwhile.
        /// </summary>
        private bool _lockpUdateTextProperty = false;
        
        private bool _inReferenceChange = false;

        /// <summary>
        /// While true, losing focus does not end editing, e.g. while a dialog or message box opened
        /// from this box is up.
        /// </summary>
        protected bool _tempLostFocus = false;

        /// <summary>
        /// True between the start of an IME composition and its text input; text and selection
        /// handlers skip meanwhile.
        /// </summary>
        private bool _imeBlockUpdates = false;

        /// <summary>
        /// Caret offset recorded on the last selection change.
        /// </summary>
        private int _selStart = 0;

        private static bool? _editMode = null;

        /// <summary>
        /// Cell passed to the engine's autocomplete.
        /// </summary>
        private CellAddress _currentEditedCell;
        private FormulaBoxEditingBehavior _editingBehavior;
        private bool _isEditingFormula;
        /// <summary>
        /// Cancellation source and task of the running evaluation-popup request.
        /// </summary>
        private CancellationTokenSource _evalTaskCancellation;
        private Task _evalTask;

        /// <summary>
        /// Separator typed for the numeric keypad decimal key.
        /// </summary>
        private string _decimalPoint = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
#endregion

        /// <summary>
        /// Starts in rich-text mode and subscribes to app-wide and window events. It installs
        /// command bindings and the default key bindings, then registers with the undo manager with
        /// recording off.
        /// </summary>
        public FormulaBoxBase()
        {
            _editingBehavior = new RichTextEditingBehavior(null);
            _editingBehavior.Editor = this;

            // setup event handlers
            GlobalControlEvents.FormulaBoxEditorUpdate += GlobalControlEvents_FormulaBoxEditorUpdate;
            GlobalControlEvents.FormulaBoxUndoRedo += GlobalControlEvents_FormulaBoxUndoRedo;
            GlobalControlEvents.FormulaBoxUndoRedoState += GlobalControlEvents_FormulaBoxUndoRedoState;
            GlobalControlEvents.ThemeChanged += GlobalControlEvents_ThemeChanged;

            Application.Current.MainWindow.LocationChanged += MainWindow_LocationChanged;
            Application.Current.Deactivated += OnApplicationDeactivated;
            Application.Current.Activated += OnApplicationActivated;

            // Copied before InitInputBindings clears the collection, so the original bindings can
            // be restored later.
            _defaultBindings = new InputBindingCollection(this.InputBindings);
            InitInputBindings(false);

            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, OnUndo, HasUndo));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.Undo, OnUndo, HasUndo));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, OnRedo, HasRedo));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.Redo, OnRedo, HasRedo));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.InsertLineBreak, OnInsertLineBreak));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, DoSelectAll));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleBold, DoToggleBold, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleItalic, DoToggleItalic, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.Underline, DoToggleUnderline, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.ToggleStrikethrough, DoToggleStrikethrough, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.ToggleSuperscript, DoToggleSuperscript, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.ToggleSubscript, DoToggleSubscript, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.DoubleUnderline, DoToggleDoubleUnderline, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.FontIncrease, DoFontIncrease, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.FontDecrease, DoFontDecrease, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.SetFontColor, DoSetFontColor, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.SetFontName, DoSetFontName, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.SetFontSize, DoSetFontSize, CanChangeFontProps));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.FormatButton, DoFormatButton, CanDoFormatButton));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.FormatCellsDialog, DoFormatDialog, CanDoFormatDialog));

            GlobalControlEvents.WindowIsClosing += new WindowIsClosingEventHandler(GlobalControlEvents_WindowIsClosing);
            GlobalControlEvents.StartSaveFile += new StartSaveFileEventHandler(GlobalControlEvents_StartSaveFile);

            TextCompositionManager.AddPreviewTextInputStartHandler(this, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputHandler(this, OnPreviewTextInput);
            this.CommandBindings.Add(new MiraLor.Commands.EditCommandBinding(ApplicationCommands.Paste, OnPasteText, null));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyText, CanCopyText));
            this.CommandBindings.Add(new MiraLor.Commands.EditCommandBinding(ExcelCommands.PasteKeepSourceFormatting, OnPasteRtf, null));
            this.CommandBindings.Add(new MiraLor.Commands.EditCommandBinding(ExcelCommands.PasteUseDestinationFormatting, OnPasteText, null));
            GlobalControlEvents.LastFormulaBoxShouldTakeFocus += GlobalControlEvents_LastFormulaBoxShouldTakeFocus;
            GlobalControlEvents.FinishedCellEditing += GlobalControlEvents_FinishedCellEditing;

            this.CommandBindings.Add(new CommandBinding(ExcelCommands.CurrentDateFormulaBox, DoEnterCurrentDate));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.CurrentTimeFormulaBox, DoEnterCurrentTime));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.CopyValueFromCellAboveInActiveCell, DoCopyValueFromCellAboveInActiveCell));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.CopyFormulaFromCellAboveInActiveCell, DoCopyFormulaFromCellAboveInActiveCell));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.EditCell, DoSwitchEditingMode));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.CycleFormulaRelAbsValues, DoCycleFormulaRelAbsValues, CanCycleFormulaRelAbsValues));
            this.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleBold, DoEnterCurrentDate, CanCycleFormulaRelAbsValues));
            this.CommandBindings.Add(new CommandBinding(ExcelCommands.EvaluateFormula, DoEvaluateFormula, CanEvaluateFormula));

            // The shared tables are built by the first instance only.
            if (_arrowBindings == null ||
                _commands == null)
            {
                _commands = new Dictionary<Key, RoutedCommand>();
                _commands.Add(Key.Left, ExcelCommands.MoveSelectionLeft);
                _commands.Add(Key.Right, ExcelCommands.MoveSelectionRight);
                _commands.Add(Key.Down, ExcelCommands.MoveSelectionDown);
                _commands.Add(Key.Up, ExcelCommands.MoveSelectionUp);

                _arrowBindings = constructInputDictionary();
            }

            CommandManager.AddPreviewCanExecuteHandler(this, CanExecuteCommands);
            CommandManager.AddCanExecuteHandler(this, CanExecuteCommands);

            this.AutoWordSelection = false;

            // Recording stays off until IsEditing turns true.
            FormulaBoxUndoManager.Register(this);
            FormulaBoxUndoManager.EnableUndo(false);
        }

        private void DoSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            // Selects the blocks' content rather than the whole document, keeping the end where
            // OnSelectionChanged allows it.
            Selection.Select(this.Document.Blocks.FirstBlock.ContentStart, this.Document.Blocks.LastBlock.ContentEnd);
        }

        private void CanDoFormatButton(object sender, CanExecuteRoutedEventArgs e)
        {
            // Formatting commands are unavailable while a formula is edited; the format dialog
            // below uses the same rule.
            e.CanExecute = !IsEditingFormula;
        }

        private void DoFormatButton(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CanDoFormatDialog(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsEditingFormula;
        }

        /// <summary>
        /// Reads the font of the inline holding the range start; null when the start is not inside
        /// an inline.
        /// </summary>
        protected Font GetFontAtPos(TextRange pos)
        {
            Inline inline = pos.Start.Parent as Inline;

            if (inline != null)
            {
                return GetRunFormat(inline, null);
            }

            return null;
        }

        private void DoFormatDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // Keeps editing open while the dialog takes focus. When the synchronous handler sets
            // args.Font, the font change is broadcast for the same offsets.
            _tempLostFocus = true;
            FormulaBoxRequestFontFormatDialogEventArgs args = new FormulaBoxRequestFontFormatDialogEventArgs();
            args.SelectionStart = _editingBehavior.SelectionStart();
            args.SelectionLength = _editingBehavior.SelectionLength();

            GlobalControlEvents.OnFormulaBoxRequestFontFormatDialog(this, args);

            if (args.Font != null)
            {
                FormulaBoxFontUpdateEventArgs eve = new FormulaBoxFontUpdateEventArgs(FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFont, args.SelectionStart, args.SelectionLength);
                eve.FontValue = args.Font;
                GlobalControlEvents.OnFormulaBoxFontUpdate(this, eve);
            }

            _tempLostFocus = false;

            e.Handled = true;
        }

        /// <summary>
        /// Formatting is not applied here: the operation is broadcast with the current string
        /// offsets for a handler to perform.
        /// </summary>
        private void DoToggle(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation oper)
        {
            FormulaBoxFontUpdateEventArgs args = new FormulaBoxFontUpdateEventArgs(oper, _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());
            GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);
            e.Handled = true;
        }

        private void CanChangeFontProps(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Requires an editing box holding non-formula text.
            e.CanExecute = IsEditing && !IsEditingFormula;
        }

        private void DoToggleUnderline(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FontFormatViewModel.LastUsedFontCommandId = "Underline";
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleUnderline);
        }

        private void DoToggleStrikethrough(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FontFormatViewModel.LastUsedFontCommandId = "ToggleStrikethrough";
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleStrikethrough);
        }

        private void DoToggleSuperscript(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FontFormatViewModel.LastUsedFontCommandId = "ToggleSuperscript";
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleSuperscript);
        }

        private void DoToggleSubscript(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FontFormatViewModel.LastUsedFontCommandId = "ToggleSubscript";
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleSubscript);
        }

        private void DoToggleDoubleUnderline(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FontFormatViewModel.LastUsedFontCommandId = "DoubleUnderline";
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleDoubleUnderline);
        }

        private void DoToggleBold(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        { 
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleBold);
        }

        private void DoToggleItalic(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleItalic);
        }

        private void DoFontDecrease(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {   
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.DecreaseFontSize);
        }

        private void DoSetFontColor(object sender, ExecutedRoutedEventArgs e)
        {
            var args = new FormulaBoxFontUpdateEventArgs(
                FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontColor,
                _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());

            // The parameter colour goes through MapColor, which also records it in both colour
            // maps.
            args.ColorValue = MapColor((Color) e.Parameter);

            GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);
            e.Handled = true;
        }

        /// <summary>
        /// The next inserted text gets this font; IsModified is set, so ending editing applies
        /// rather than cancels.
        /// </summary>
        protected void SetFontForText(Font f)
        {
            _editingBehavior.FontForText = f;
            this.IsModified = true;
        }

        protected Font GetFontForText()
        {
            return _editingBehavior.FontForText;
        }

        private void DoSetFontName(object sender, ExecutedRoutedEventArgs e)
        {
            var args = new FormulaBoxFontUpdateEventArgs(
                FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontFamily,
                _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());

            args.StringValue = e.Parameter as string;

            GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);

            e.Handled = true;
        }

        private void DoSetFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            FormulaBoxFontUpdateEventArgs args = new FormulaBoxFontUpdateEventArgs(FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontSize, _editingBehavior.SelectionStart(), _editingBehavior.SelectionLength());

            if (e.Parameter != null)
            {
                // Parsed from the parameter's string form in the current culture; a null parameter
                // sends nothing but still marks the command handled.
                args.DoubleValue = double.Parse((e.Parameter).ToString());
                GlobalControlEvents.OnFormulaBoxFontUpdate(this, args);
            }

            e.Handled = true;
        }

        private void DoFontIncrease(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DoToggle(sender, e, FormulaBoxFontUpdateEventArgs.FontUpdateOperation.IncreaseFontSize);
        }

        private void GlobalControlEvents_FormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e)
        {
            // Every box receives every update; the behavior drops the ones raised by its own
            // editor.
            _editingBehavior.OnFormulaBoxEditorUpdate(sender, e);
        }

        /// <summary>
        /// Builds the behavior for the current mode from the old one so the snapshot carries over.
        /// Editor must be set before Activate, which reads it.
        /// </summary>
        public void UpdateEditingBehaviour()
        {
            if (_isEditingFormula)
            {
                _editingBehavior = new FormulaEditingBehavior(_editingBehavior);
            }
            else
            {
                _editingBehavior = new RichTextEditingBehavior(_editingBehavior);
            }

            // Clears the assigned context menu; OnContextMenuOpening assigns the one for the
            // current mode.
            MiraLor.ContextPopupService.SetContextMenu(this, null);

            _editingBehavior.Editor = this;
            _editingBehavior.Activate();
        }

        /// <summary>
        /// Starts an editing session and does nothing if one is running. Validation items are read
        /// and engine editing started first. The formula flag, which may swap the behavior, is set
        /// before the text is replaced by the engine's editable formula. Then the snapshot is
        /// reset, the sheet recorded and Activate(txt) seeds a new snapshot. IsEditing enables undo
        /// before the undo session begins.
        /// </summary>
        public void StartEditing(bool? a_editMode)
        {
            if (this.IsEditing) return;
            _validationValuesBeforeEditing = new ViewModels.ValidationInplaceListViewModel(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell).ValidationItems;

            ExcelLibInterop.ExcelLib.StartCellEditing(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell);

            _docToViewColorMap.Clear();
            _viewToDocColorMap.Clear();

            string txt = this.TextWithFormat.Text;

            this.IsEditingFormula = this.IsFuncPrefix(txt);
            
            if (this.IsEditingFormula)
            {
                txt = ExcelLibInterop.ExcelLib.FormulaTextForEditing;
                this.SetControlText(txt, false);
            }

            _editingBehavior.Reset();

            _initialSheet = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name;
            // Without an explicit mode, an empty cell starts in enter mode and a non-empty one in
            // edit mode.
            this.EditMode = (a_editMode.HasValue) ? a_editMode.Value : string.IsNullOrEmpty(txt) ? false : true;
            _editingBehavior.Activate(txt);
            this.IsEditing = true;

            GlobalControlEvents.OnFormulaBoxEditingStarted(this, new EventArgs());

            CommandManager.InvalidateRequerySuggested();

            FormulaBoxUndoManager.BeginUndoSession();
        }

        /// <summary>
        /// Accepts only Runs, LineBreaks and Spans made of those, recursively; anything else makes
        /// RTF paste fall back to plain text.
        /// </summary>
        private bool IsSupported(InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                if (!(inline is Run || inline is LineBreak))
                {
                    Span span = inline as Span;

                    if (span == null || !IsSupported(span.Inlines))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes the selection and inserts the runs at its end, splitting each on '\n' with a
        /// LineBreak between the pieces. The caret ends after the inserted content. A run "a\nb"
        /// becomes Run "a", a LineBreak and Run "b".
        /// </summary>
        private void ReplaceSelection(TextWithFormat textWithFormat)
        {
            this.BeginChange();

            try
            {
                Selection.Text = "";
                TextPointer insertPos = Selection.End.GetInsertionPosition(LogicalDirection.Forward);

                foreach (FormattedTextRun run in textWithFormat.Runs)
                {
                    // Set after the first piece, so breaks go between pieces of one run while
                    // separate runs join without a break.
                    bool isFirst = false;

                    foreach (FormattedTextRun line_run in BreakOnLines(run))
                    {
                        if (isFirst)
                        {
                            insertPos = insertPos.GetInsertionPosition(LogicalDirection.Forward).InsertLineBreak();
                        }

                        insertPos = ConvertToRun(line_run, null, insertPos).ElementEnd.GetInsertionPosition(LogicalDirection.Forward);
                        isFirst = true;
                    }
                }

                Selection.Select(insertPos, insertPos);
                this.DoEndChange();
            }
            catch (Exception e)
            {
                ChangeBlockLog.Exception(e, "ReplaceSelection");
                throw;
            }
        }

        /// <summary>
        /// Plain-text variant: each '\n' becomes a LineBreak and each line is inserted as text at
        /// the selection end.
        /// </summary>
        private void ReplaceSelection(String text)
        {
            this.BeginChange();

            try
            {
                Selection.Text = "";
                TextPointer insertPos = Selection.End.GetInsertionPosition(LogicalDirection.Forward);
                bool isFirst = false;

                string[] lines = text.Split('\n');

                foreach (String line in lines)
                {
                    if (isFirst)
                    {
                        Selection.End.InsertLineBreak();
                    }

                    Selection.End.InsertTextInRun(line);
                    isFirst = true;
                }

                Selection.Select(insertPos, insertPos);
                this.DoEndChange();
            }
            catch (Exception e)
            {
                ChangeBlockLog.Exception(e, "ReplaceSelection");
                throw;
            }
        }

        protected void OnPasteText(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelClipboard.containsText(TextDataFormat.UnicodeText))
            {
                // CRLF becomes LF so a line break maps to one LineBreak, and tabs become spaces.
                this.ReplaceSelection(ExcelClipboard.getText(TextDataFormat.UnicodeText).Replace("\r\n", "\n").Replace("\t", " "));
            }
        }

        protected void OnCopyText(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelClipboard.setText(this.SelectedText, TextDataFormat.UnicodeText);
            e.Handled = true;
        }

        protected void CanCopyText(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.SelectedText.Length > 0;
            e.Handled = true;
        }

        /// <summary>
        /// RTF keeps its formatting only when it parses and every block is a Paragraph of supported
        /// inlines. Otherwise, or when parsing throws, the plain text is pasted.
        /// </summary>
        protected void OnPasteRtf(object sender, ExecutedRoutedEventArgs e)
        {
            bool paste_text = false;

            if (ExcelClipboard.containsText(TextDataFormat.Rtf))
            {
                try
                {
                    FlowDocument doc = new FlowDocument();
                    string clipboard_text = ExcelClipboard.getText(TextDataFormat.Rtf);
                    MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(clipboard_text));

                    new TextRange(doc.ContentStart, doc.ContentEnd).Load(ms, DataFormats.Rtf);

                    paste_text = true;

                    foreach (Block b in doc.Blocks)
                    {
                        Paragraph p = b as Paragraph;

                        if (p == null ||
                            !IsSupported(p.Inlines))
                        {
                            paste_text = false;
                            break;
                        }
                    }
                }
                catch
                {
                }
            }

            if (paste_text)
            {
                // The paste is done by a handler of the request (DoPasteRtf). _focused is false
                // meanwhile, so this box's focus-gated text handlers do not publish. Afterwards
                // the selection is set to the offsets the handler wrote back.
                bool foc = _focused;
                _focused = false;
                FormulaBoxRequestPasteEventArgs args = new FormulaBoxRequestPasteEventArgs();
                args.SelectionStart = _editingBehavior.SelectionStart();
                args.SelectionLength = _editingBehavior.SelectionLength();

                GlobalControlEvents.OnFormulaBoxRequestPaste(this, args);
                _focused = foc;
                _editingBehavior.Select(args.SelectionStart, args.SelectionLength);
            }
            else
            {
                OnPasteText(sender, e);
            }
        }

        /// <summary>
        /// Handler side of an RTF paste request. It selects the requested offsets, replaces them
        /// with the clipboard runs, and writes the resulting selection back into the args.
        /// </summary>
        protected void DoPasteRtf(FormulaBoxRequestPasteEventArgs e)
        {
            String clipboard_text = ExcelClipboard.getText(TextDataFormat.Rtf);
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(clipboard_text));

            FlowDocument doc = new FlowDocument();
            new TextRange(doc.ContentStart, doc.ContentEnd).Load(ms, DataFormats.Rtf);

            TextWithFormat txt = BuildRichTextFromDocument(doc);

            _editingBehavior.Select(e.SelectionStart, e.SelectionLength);
            // ImmediateUpdate makes the published text updates apply synchronously in the other
            // boxes.
            _editingBehavior.ImmediateUpdate = true;
            this.ReplaceSelection(txt);
            _editingBehavior.ImmediateUpdate = false;
            e.SelectionStart = _editingBehavior.SelectionStart();
            e.SelectionLength = _editingBehavior.SelectionLength();
        }

        public void Select(int start, int length)
        {
            _editingBehavior.Select(start, length);
        }

        private void GlobalControlEvents_StartSaveFile(object sender, EventArgs e)
        {
            checkForAndApplyChanges();
        }

        private void GlobalControlEvents_CanCloseApplication(object sender, BooleanEventArgs e)
        {
            // Runs only when closing is still allowed and this box has focus. An invalid formula,
            // where SetFormulaString returns false, asks the user. OK cancels the edit and allows
            // closing; Cancel vetoes it and returns focus here.
            if (e.Value && _focused)
            {
                String txt = ControlText();

                if (IsEditingFormula && !formulaChecker.SetFormulaString(txt, 0))
                {
                    _tempLostFocus = true;
                    var response = MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.Label_FormulaErrorOnClose, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName, MiraLor.GaldeTixButton.OKCancel);
                    _tempLostFocus = false;
                    e.Value = response == MiraLor.GaldeTixResult.OK;
                    if (e.Value)
                    {
                        ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                    }
                    else
                    {
                        Keyboard.Focus(this);
                        this.Focus();
                    }
                }
            }
        }

        private void GlobalControlEvents_WindowIsClosing(object sender, EventArgs e)
        {
            checkForAndApplyChanges();
        }

        /// <summary>
        /// Applies modified content when the apply command can run, otherwise cancels; either way
        /// the box ends up unmodified.
        /// </summary>
        private void checkForAndApplyChanges()
        {
            if (this.IsModified && ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(this, this))
            {
                ExcelApp.ExcelCommands.ApplyTextChanges.Execute(this, this);
            }
            else
            {
                ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
            }

            this.IsModified = false;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // A click switches to edit mode; comment popups are hidden after the click has been
            // processed.
            this.EditMode = true;

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    GlobalControlEvents.OnHideCommentPopupsRequested(this, EventArgs.Empty);
                }));

            base.OnPreviewMouseDown(e);
        }
        
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // The Down key-up is marked handled.
            if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keys are handled in this order. Ctrl+Backspace jumps to the selected cell, and Alt+Down
        /// opens the full validation list. An open validation list takes its keys, and an open
        /// function list takes Up, Down (both wrapping) and Tab. Otherwise Up and Down in edit mode
        /// and the keypad decimal key are handled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    e.Handled = true;
                    ExcelApp.ExcelCommands.GotoSelectedCell.Execute(null, null);
                    return;
                }
            }

            if (this.IsAltDownKey(e) && this.ShowAllValidationValuesPopup())
            {
                e.Handled = true;
                return;
            }

            if (this.HandleValidationValuesPopupKey(e))
            {
                return;
            }

            if (this.functionsPopup?.IsOpen ?? false)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        if (!ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToPrevious())
                        {
                            // wrap arround
                            ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToLast();
                        }
                        
                        e.Handled = true;
                        break;

                    case Key.Tab:
                        // Tab inserts the current function or name.
                        if (null != ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.CurrentItem)
                        {
                            this.SelectedFunction = (ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.CurrentItem as ViewModels.FunctionUIData).Name;
                        }
                        
                        e.Handled = true;
                        break;

                    case Key.Down:
                        if (!ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToNext())
                        {
                            // wrap around
                            ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToFirst();
                        }
                        
                        e.Handled = true;
                        break;

                    default:
                        break;
                }
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Up:
                        if (EditMode == true)
                        {
                            int offset = 0;
                            // The out value is the number of lines actually moved; 0 means the
                            // caret is on the first line, so Up goes to the line start instead.
                            base.CaretPosition.GetLineStartPosition(-1, out offset);
                            
                            if (offset == 0)
                            {
                                EditingCommands.MoveToLineStart.Execute(null, this);
                                e.Handled = true;
                            }
                        }

                        break;

                    case Key.Down:
                        if (EditMode == true)
                        {
                            int offset = 0;
                            // 0 means the caret is on the last line, so Down goes to the line end
                            // instead.
                            base.CaretPosition.GetLineStartPosition(1, out offset);

                            if (offset == 0)
                            {
                                EditingCommands.MoveToLineEnd.Execute(null, this);
                                e.Handled = true;
                            }
                        }

                        break;

                    case Key.Decimal:

                        // Types the culture's decimal separator instead of the keypad character,
                        // e.g. ',' where the culture uses a comma.
                        TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, this, _decimalPoint));
                        e.Handled = true;
                        break;

                    default:
                        break;
                }
            }
            
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Outside edit mode an arrow key leaves the box. It runs the matching reference-selection
        /// binding if it can execute. Then, on the dispatcher and only when no reference is active,
        /// it applies or cancels the edit and moves the cell selection.
        /// </summary>
        protected void previewArrows(KeyEventArgs e)
        {
            if (!e.Handled)
            {
                if (this.EditMode != true)
                {
                    RoutedCommand moveCommand;

                    if (_commands.TryGetValue(e.Key, out moveCommand))
                    {
                        e.Handled = true;
                       
                        // find the InputBindings from the bindings list; using the moveCommand will 
                        // result in a wrapping around, which we don't want to appear in edit box
                        KeyValuePair<Key, ModifierKeys> key = new KeyValuePair<Key, ModifierKeys>(e.Key, Keyboard.Modifiers);
                        InputBinding foundBinding = null;

                        if (_arrowBindings.TryGetValue(key, out foundBinding) &&
                            foundBinding.Command.CanExecute(foundBinding.CommandParameter))
                        {
                            foundBinding.Command.Execute(foundBinding.CommandParameter);
                        }


                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            if (!ViewModelsFactory.RefSelectionViewModel.HasActiveRef)
                            {
                                // apply the changes if there are, otherwise cancel them, then move the cell selection
                                if (IsModified && ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(this, this))
                                {
                                    ExcelApp.ExcelCommands.ApplyTextChanges.Execute(this, this);
                                }
                                else
                                {
                                    ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                                }

                                this.IsModified = false;
                                moveCommand.Execute("false", this);
                            }

                        }));
                    }
                }
            }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Nothing happens during IME composition.
            if (_imeBlockUpdates)
            {
                return;
            }

            // Keeps the selection inside the last block: an end past its content is pulled back,
            // which raises SelectionChanged again and reaches the else branch.
            if (!InUndo && this.Document.Blocks.LastBlock != null &&
                this.Selection.End.CompareTo(this.Document.Blocks.LastBlock.ContentEnd) > 0)
            {
                Selection.Select(Selection.Start, this.Document.Blocks.LastBlock.ContentEnd);
            }
            else
            {
                _editingBehavior.OnSelectionChanged(this, e);

                // After undo or redo the behavior resyncs reference mode and colours.
                if (InUndo)
                {
                    _editingBehavior.UpdateOnUndoRedo();
                }
            }
        }

        /// <summary>
        /// Subclass hook; returning false ignores the focus change.
        /// </summary>
        protected virtual bool CheckOnGotKeyboardFocus()
        {
            return true;
        }

        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (!CheckOnGotKeyboardFocus()) return;

            // On the first focus of a session, the box is marked focused and editing starts in
            // edit mode if needed, recording the edited cell. The validation list is refreshed,
            // and in-place editing is shown only while the initial sheet is active.
            if (!_focused)
            {
                _focused = true;
                _last_focused = this;
                _tempLostFocus = false;

                if (!this.IsEditing)
                {
                    StartEditing(true);

                    ViewModelsFactory.FormulaBoxViewModel.EditedCell = ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell;
                    ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited = true;

                    RefreshValidationValuesPopup();
                }
                else
                {
                    RefreshValidationValuesPopup();
                }

                if (_initialSheet == ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name)
                {
                    ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = true;
                }

                ViewModelsFactory.SelectionViewModel.SelectionByFinger = false;

                // Each subscription is removed before being added, so repeated focus does not
                // attach a handler twice.
                GlobalControlEvents.RequestInsertFunction -= GlobalControlEvents_RequestInsertFunction;
                GlobalControlEvents.RequestInsertFunction += GlobalControlEvents_RequestInsertFunction;
                GlobalControlEvents.RequestInsertAutoSumFunction -= GlobalControlEvents_RequestInsertAutoSumFunction;
                GlobalControlEvents.RequestInsertAutoSumFunction += GlobalControlEvents_RequestInsertAutoSumFunction;
                GlobalControlEvents.SelectionBeginsToChange -= OnSelectionBeginsToChange;
                GlobalControlEvents.SelectionBeginsToChange += OnSelectionBeginsToChange;
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;
                GlobalControlEvents.ReferencePicked += OnReferencePicked;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
                GlobalControlEvents.CanCloseApplication -= GlobalControlEvents_CanCloseApplication;
                GlobalControlEvents.CanCloseApplication += GlobalControlEvents_CanCloseApplication;
                GlobalControlEvents.BrowseForArgStarted -= GlobalControlEvents_BrowseForArgStarted;
                GlobalControlEvents.BrowseForArgStarted += GlobalControlEvents_BrowseForArgStarted;
                GlobalControlEvents.BrowseForArgFinished -= GlobalControlEvents_BrowseForArgFinished;
                GlobalControlEvents.BrowseForArgFinished += GlobalControlEvents_BrowseForArgFinished;
            }

            // Formulas re-enter reference mode with the caret at the end and are recoloured with
            // undo recording off.
            if (this.IsEditingFormula)
            {
                String txt = ControlText();
                
                EnterSelectRefMode(txt, _initialSheet, txt.Length, false, false, false, true);
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                
                FormulaBoxUndoManager.EnableUndo(false);
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                DoRecolor(_focused);
                FormulaBoxUndoManager.EnableUndo(true);
            }
            else
            {
                if (!_inReferenceChange && !_inReferenceReplace)
                {
                    QuitSelectRefMode();
                }
            }

            base.OnGotKeyboardFocus(e);
            
            e.Handled = true;
        }

        /// <summary>
        /// Reverses the subscriptions made on focus, then closes and unblocks the popups.
        /// </summary>
        protected void DetachFromUI()
        {
            GlobalControlEvents.RequestInsertFunction -= GlobalControlEvents_RequestInsertFunction;
            GlobalControlEvents.RequestInsertAutoSumFunction -= GlobalControlEvents_RequestInsertAutoSumFunction;
            GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
            GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
            GlobalControlEvents.SelectionBeginsToChange -= OnSelectionBeginsToChange;
            GlobalControlEvents.CanCloseApplication -= GlobalControlEvents_CanCloseApplication;
            GlobalControlEvents.BrowseForArgStarted -= GlobalControlEvents_BrowseForArgStarted;
            GlobalControlEvents.BrowseForArgFinished -= GlobalControlEvents_BrowseForArgFinished;

            this.ShowFunctionsArgsPopup(false);
            this.BlockFunctionsArgsPopup(false);
            this.ShowFunctionsPopup(false);
            this.ShowValidationValuesPopup(false);
            this.ShowEvalPopup(false);
            this.BlockFunctionsPopup(false);
        }

        /// <summary>
        /// Ends this box's part in editing. With a_resetEditMode the session really ends: the
        /// initial sheet, edit mode and pending font are cleared. The engine may then switch back
        /// to the initial sheet, in which case the sheet view is updated and the change announced.
        /// </summary>
        protected void UpdateOnEndEditing(bool a_resetEditMode)
        {
            _ignore_protection = false;
            
            _inBrowse = false;

            if (a_resetEditMode)
            {
                _initialSheet = String.Empty;
                this.EditMode = null;
                _editingBehavior.FontForText = null;
            }
            
            this._focused = false;
            _editingBehavior.UpdateOnEndEditing();
            DetachFromUI();
            _validationValuesBeforeEditing = null;

            bool sheetChanged = a_resetEditMode ? ExcelLibInterop.ExcelLib.ChangeToInitialSheetWhileInSelectRefMode() : false;
            
            // Reference mode is left unless a reference rewrite is in progress.
            if (!_inReferenceChange && !_inReferenceReplace)
            {
                QuitSelectRefMode();
            }

            if (sheetChanged)
            {
                ViewModelsFactory.SheetsViewModel.UpdateSelectedSheet();
                GlobalControlEvents.OnActiveSheetChanged(this, new EventArgs());
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }

        /// <summary>
        /// True when obj is a T and either no id is asked for or its ribbon control id equals
        /// ribbon_id.
        /// </summary>
        protected bool ControlOfType<T>(object obj, String ribbon_id) where T : DependencyObject
        {
            var ctrl = obj as T;
            if (ctrl != null)
            {
                if (string.IsNullOrEmpty(ribbon_id))
                {
                    return true;
                }
                else
                {
                    string obj_ribbon_id = (string)ctrl.GetValue(MiraLor.ResourceManagement.RibbonControl.IdProperty);
                    return ribbon_id == obj_ribbon_id;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when focus may move to newFocus while editing stays open. That covers the
        /// temporary flag, no new focus element, font and size combo boxes, colour palettes, and
        /// ribbon controls for clipboard, font, format and undo commands matched by type, templated
        /// parent and ribbon id.
        /// </summary>
        private bool AllowFocusLoss(IInputElement newFocus)
        {
            bool ret = _tempLostFocus == true;

            if (ret) return true;

            if (newFocus == null)
            {
                return true;
            }
            else if (newFocus is MiraLor.RadRibbonFontComboBox || 
                     newFocus is MiraLor.RadRibbonFontSizeComboBox)
            {
                // Moving to these controls also raises ReturnFocus.
                GlobalControlEvents.OnReturnFocus(this, new EventArgs());
                return true;
            }
            else if (newFocus is MiraLor.MSRibbonComboBox || 
                     newFocus is QuareFen.Wpf.Controls.MSColorPalettes)
            {
                GlobalControlEvents.OnReturnFocus(this, new EventArgs());
                return true;
            }
            else
            {
                var button = newFocus as Fluent.Button;

                if (button is Fluent.Button)
                {
                    QuareFen.Wpf.Controls.MSRibbonSplitButton ksp = button.TemplatedParent as QuareFen.Wpf.Controls.MSRibbonSplitButton;

                    if (ksp != null)
                    {
                        if ("Paste" == (string)ksp.GetValue(MiraLor.ResourceManagement.RibbonControl.IdProperty))
                        {
                            return true;
                        }
                    }
                }

                System.Windows.Controls.Grid grid = newFocus as System.Windows.Controls.Grid;

                if (grid is System.Windows.Controls.Grid)
                {
                    Fluent.DropDownButton ddb = grid.TemplatedParent as Fluent.DropDownButton;

                    if (ddb != null)
                    {
                        if ("FormatButton" == (string)ddb.GetValue(MiraLor.ResourceManagement.RibbonControl.IdProperty))
                        {
                            return true;
                        }
                    }

                    var msrsBtn = grid.TemplatedParent as QuareFen.Wpf.Controls.MSRibbonSplitButton;

                    if (msrsBtn != null)
                    {
                        if ("Paste" == (string)msrsBtn.GetValue(MiraLor.ResourceManagement.RibbonControl.IdProperty))
                        {
                            return true;
                        }
                    }
                }

                var msSplitBtn = newFocus as QuareFen.Wpf.Controls.MSSplitButton;

                if (msSplitBtn is QuareFen.Wpf.Controls.MSSplitButton)
                {
                    if (msSplitBtn.TemplatedParent is MiraLor.ColorPickerMoreColors)
                    {
                        return true;
                    }
                }

                var fluentButton = newFocus as Fluent.Button;

                if (fluentButton is Fluent.Button)
                {
                    var fluentDynamicSplitButton = fluentButton.TemplatedParent as MiraLor.ResourceManagement.ControlWrappers.FluentDynamicSplitButton;

                    if (fluentDynamicSplitButton != null)
                    {
                        if ("Underline" == (string)fluentDynamicSplitButton.GetValue(MiraLor.ResourceManagement.RibbonControl.IdProperty))
                        {
                            return true;
                        }
                    }
                }

                var toggleButton = newFocus as Fluent.ToggleButton;

                if (toggleButton is Fluent.ToggleButton)
                {
                    var ksp = toggleButton.TemplatedParent as QuareFen.Wpf.Controls.MSRibbonSplitButton;

                    if (ksp != null)
                    {
                        if ("Paste" == (string)ksp.GetValue(MiraLor.ResourceManagement.RibbonControl.IdProperty))
                        {
                            return true;
                        }
                    }

                    var fluentDynamicSplitButton = toggleButton.TemplatedParent as MiraLor.ResourceManagement.ControlWrappers.FluentDynamicSplitButton;

                    if (fluentDynamicSplitButton is MiraLor.ResourceManagement.ControlWrappers.FluentDynamicSplitButton)
                    {
                        String ctrlId = (string)fluentDynamicSplitButton.GetValue(MiraLor.ResourceManagement.RibbonControl.IdProperty);

                        if (ctrlId == "Underline" ||
                            ctrlId == "DoubleUnderline" ||
                            ctrlId == "ToggleSubscript" ||
                            ctrlId == "ToggleSuperscript" ||
                            ctrlId == "ToggleStrikethrough")
                        {
                            return (true);
                        }
                    }

                    var msrfcb = toggleButton.TemplatedParent as MiraLor.MSRibbonComboBox;

                    if (msrfcb is MiraLor.MSRibbonComboBox &&
                        msrfcb.Name == "comboFontSize")
                    {
                        return true;
                    }

                    var rfcb = toggleButton.TemplatedParent as MiraLor.RadRibbonFontComboBox;

                    if (rfcb is MiraLor.RadRibbonFontComboBox &&
                        rfcb.Name == "comboFontFamily")
                    {
                        GlobalControlEvents.OnReturnFocus(this, new EventArgs());
                        return true;
                    }
                }

                if (ControlOfType<System.Windows.Controls.ContextMenu>(newFocus, null)                                 ||
                    ControlOfType<MiraLor.TwoPartContextMenu>(newFocus, null)                                                       ||
                    ControlOfType<QuareFen.Wpf.Controls.TitleBarButton>(newFocus, "ReverseMaximizeButton")           ||
                    ControlOfType<MiraLor.ResourceManagement.ControlWrappers.FluentImageDropDownButton>(newFocus, "InsertFunction") ||
                    ControlOfType<Fluent.Button>(newFocus, "Cut")                                                       ||
                    ControlOfType<QuareFen.Wpf.Controls.TitleBarButton>(newFocus, "Undo")                            ||
                    ControlOfType<QuareFen.Wpf.Controls.TitleBarButton>(newFocus, "Redo")                            ||
                    ControlOfType<Fluent.Button>(newFocus, "Copy")                                                      ||
                    ControlOfType<Fluent.Button>(newFocus, "FontDecrease")                                               ||
                    ControlOfType<Fluent.Button>(newFocus, "FontIncrease")                                               ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "BoldButton")                                               ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "ItalicButton")                                               ||
                    ControlOfType<Fluent.MenuItem>(newFocus, "Underline")                                               ||
                    ControlOfType<Fluent.MenuItem>(newFocus, "DoubleUnderline")                                         ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "DoubleUnderline")                                     ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "Underline")                                           ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "ToggleSubscript")                                     ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "ToggleSuperscript")                                   ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "ToggleStrikethrough")                                 ||
                    ControlOfType<Fluent.DropDownButton>(newFocus, "FormatButton")                                      ||
                    ControlOfType<Fluent.MenuItem>(newFocus, "FormatCellsDialog")                                       ||
                    ControlOfType<Fluent.Button>(newFocus, "Undo")                                                       ||
                    ControlOfType<Fluent.Button>(newFocus, "Redo")                                                       ||
                    ControlOfType<Fluent.ToggleButton>(newFocus, "Paste"))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            var newFocus = e.NewFocus;
            // If an IME composition was open, undo is re-enabled and the base handler runs with
            // immediate updates, flushing the pending text synchronously; the base handler then
            // does not run a second time.
            bool update_required = !_imeBlockUpdates;

            if (_imeBlockUpdates)
            {
                // flush ime editing messages
                _imeBlockUpdates = false;
                FormulaBoxUndoManager.EnableUndo(this, true);
                bool prev = _editingBehavior.ImmediateUpdate;
                _editingBehavior.ImmediateUpdate = true;
                base.OnLostKeyboardFocus(e);
                _editingBehavior.ImmediateUpdate = prev;
            }

            // Editing stays open and nothing is applied.
            if (AllowFocusLoss(e.NewFocus))
            {
                return;
            }
            else if (this.ControlOfType<MiraLor.ResourceManagement.ControlWrappers.ImageButton>(newFocus, "CancelEditing"))
            {
                // Moving to the cancel-editing button ends the session with a reset and applies
                // nothing here.
                UpdateOnEndEditing(true);

                if (update_required)
                {
                    base.OnLostKeyboardFocus(e);
                }

                return;
            }
            else
            {
                ListBoxItem lbi = newFocus as ListBoxItem;

                if (lbi is ListBoxItem && lbi.Content is SheetTabItem)
                {
                    // don't loose focus when you select a sheet (click on the sheet tab will commit the content of the edit box)
                    return;
                }
            }

            // Leaving for a control that is not a formula box applies or cancels; moving to
            // another formula box does neither.
            if (!(newFocus is FormulaBoxBase))
            {
                // save the content of the textbox here and not in FormulaBoxViewModel
                if (this.IsModified && ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(null, this))
                {
                    ExcelApp.ExcelCommands.ApplyTextChanges.Execute(null, this);
                }
                else
                {
                    ExcelApp.ExcelCommands.CancelTextChanges.Execute(this, this);
                }
                this.IsModified = false;
            }

            // The session is reset only when focus leaves the formula boxes.
            UpdateOnEndEditing(!(newFocus is FormulaBoxBase));
            
            if (update_required)
            {
                base.OnLostKeyboardFocus(e);
            }
        }

        private void OnSelectionBeginsToChange(object sender, SelectionWillChangeEventArgs e)
        {
            // Applies modified content before the sheet selection moves; unmodified content is
            // left alone.
            if (this.IsModified && ExcelApp.ExcelCommands.ApplyTextChanges.CanExecute(this, this))
            {
                ExcelApp.ExcelCommands.ApplyTextChanges.Execute(this, this);
                this.IsModified = false;
            }
        }

        /// <summary>
        /// Returns true when a suggestion was inserted. It runs only with autocomplete on and
        /// outside internal rewrites, and a cancelled edit ends the engine's cell editing instead.
        /// Otherwise the caret must be at the end with nothing selected. The engine returns the
        /// whole suggested text; its part past the caret is inserted and selected so further typing
        /// replaces it. Example: "App" with suggestion "Apple" inserts "le" and selects offsets 3
        /// to 5.
        /// </summary>
        public bool AutoComplete(string txt)
        {
            if (_lockpUdateTextProperty ||
                !ExcelSharedSettings.AutoComplete.AutoComplete)
            {
                return false;
            }

            bool ret = false;
            int pos = -1;
            int len = -1;

            if (ViewModelsFactory.FormulaBoxViewModel.CancelingEdit)
            {
                _currentEditedCell = null;
                ExcelLib.EndCellEditing();
            }
            else if (this.SelectionLength == 0 &&
                     this.SelectionStart == txt.Length)
            {
                _currentEditedCell = ViewModelsFactory.FormulaBoxViewModel.EditedCell;

                if (_currentEditedCell != null)
                {
                    String res = ExcelLib.autoComplete((txt), _currentEditedCell.Row, _currentEditedCell.Col);

                    if (!String.IsNullOrEmpty(res) &&
                        this.SelectionStart < res.Length)
                    {
                        pos = this.SelectionStart;
                        len = res.Length - pos;
                        String old_txt = txt;
                        txt += res.Substring(pos);
                        ret = (txt != old_txt);

                        if (ret)
                        {
                            this.BeginChange();

                            try
                            {
                                this.Selection.Text = res.Substring(pos);
                                this.Select(pos, len);
                                this.EndChange();
                            }
                            catch (Exception e)
                            {
                                ChangeBlockLog.Exception(e, "AutoComplete");
                                throw;
                            }
                        }
                    }
                }
            }
            
            return ret;
        }

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Outside undo, the behavior runs with undo recording off so its follow-up edits are
            // not separate undo steps; the previous recording state is restored afterwards.
            if (!InUndo)
            {
                bool undo_enabled = FormulaBoxUndoManager.EnableUndo(this, false);
                _editingBehavior.OnTextChanged(this, e);
                FormulaBoxUndoManager.EnableUndo(this, undo_enabled);
            }
        }

        private Rect GetRectFromCharacterIndex(int charIndex)
        {
            TextRange rt = MapStringPosToTextRange(charIndex);
            // Rect.Empty when the index cannot be mapped.
            return rt?.Start?.GetCharacterRect(LogicalDirection.Forward) ?? Rect.Empty;
        }

        private void DeActivateSelectReferenceBindings()
        {
            InitInputBindings(false);
        }

        private void ActivateSelectReferenceBindings()
        {
            // Default bindings plus the app's reference-selection bindings.
            InitInputBindings(true);

            InputBindingCollection rsKeyBindings = System.Windows.Application.Current.Resources["FormulaBoxRefSelectionKeyBindings"] as InputBindingCollection;

            if (rsKeyBindings != null)
            {
                base.InputBindings.AddRange(rsKeyBindings);
            }
        }

        /// <summary>
        /// Rebuilds the bindings from the construction-time copy plus the app's formula-box
        /// bindings. AllowKeyboardSelection follows allow, and references are refreshed only when
        /// it changes.
        /// </summary>
        private void InitInputBindings(bool allow)
        {
            base.InputBindings.Clear();

            if (_defaultBindings != null)
            {
                base.InputBindings.AddRange(_defaultBindings);
            }

            InputBindingCollection keyBindings = System.Windows.Application.Current.Resources["FormulaBoxKeyBindings"] as InputBindingCollection;

            if (keyBindings != null)
            {
                this.InputBindings.AddRange(keyBindings);
            }

            if (this.AllowKeyboardSelection != allow)
            {
                this.AllowKeyboardSelection = allow;
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            }
        }

        private static void OnFormulaPrefixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnTextDecorationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        
        private static void IsEditingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FormulaBoxUndoManager.EnableUndo(d as FormulaBoxBase, (bool)e.NewValue);
        }

        private void OnInsertLineBreak(object sender, ExecutedRoutedEventArgs e)
        {
            string fromBeginning = new TextRange(this.Document.ContentStart, this.CaretPosition).Text;
            TextRange selection = new TextRange(this.Selection.Start, this.Selection.End);
            string serializedDoc = XamlWriter.Save(this.Document);

            // Replaces the selection with "\n" inside the run, then moves the caret to the start
            // of the line it lands on.
            this.Selection.Text = "";
            this.Selection.End.InsertTextInRun("\n");
            serializedDoc = XamlWriter.Save(this.Document);
            this.Selection.Select(this.CaretPosition, this.CaretPosition);
            this.CaretPosition = this.CaretPosition.GetLineStartPosition(0);
        }

        private static void OnTextWithFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FormulaBoxBase).TryToUpdateText(e.NewValue as TextWithFormat);
        }

        private static void OnTextSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps only the plain text; virtual so subclasses can keep formatting.
        /// </summary>
        internal virtual void TryToUpdateText(TextWithFormat text)
        {
            UpdateRichControlText(TextWithFormat.Create(text.Text, null));
        }
        
        /// <summary>
        /// With theme remapping the invariant editor colour is mapped. Otherwise the input
        /// foreground colour is registered as mapping to itself, so MapColor and UnMapColor leave
        /// it unchanged.
        /// </summary>
        private SolidColorBrush GetParagraphDefaultBrush()
        {
            if (NeedRemappingColorsForThemes())
            {
                return new SolidColorBrush(this.MapColor((Color)System.Windows.Application.Current.Resources["InvariantFormulaEditorParaColor"]));
            }
            else
            {
                Color color = ((SolidColorBrush)System.Windows.Application.Current.Resources["InputControlForegroundBrush"]).Color;

                if (!_docToViewColorMap.ContainsKey(color))
                {
                    _docToViewColorMap.Add(color, color);
                    _viewToDocColorMap.Add(color, color);
                }

                return new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Runs only for a focused box with auto-colouring on and a Paragraph as first block. Under
        /// the text lock, it resets the paragraph colour and formatting, and for formulas colours
        /// each reference's text. A reference that cannot be mapped clears the colouring again,
        /// leaving no partial colouring.
        /// </summary>
        protected void DoRecolor(bool hasFocus)
        {
            if (hasFocus && this.AllowAutoColoring)
            {
                Paragraph para = this.Document.Blocks.FirstBlock as Paragraph;

                if (para == null)
                {
                    return;
                }

                bool prev = _lockpUdateTextProperty;
                _lockpUdateTextProperty = true;
                this.BeginChange();

                try
                {
                    para.Foreground = GetParagraphDefaultBrush();
                    new TextRange(para.ContentStart, para.ContentEnd).ClearAllProperties();

                    if (IsEditingFormula)
                    {
                        try
                        {
                            ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                            List<ReferenceProperties> referencesList = ViewModelsFactory.RefSelectionViewModel.AllReferences;

                            if (referencesList != null)
                            {
                                foreach (ReferenceProperties refProp in referencesList)
                                {
                                    TextRange refPos = MapStringPosToTextRange(refProp.TextPos, refProp.TextLen);

                                    if (refPos != null)
                                    {
                                        refPos.ApplyPropertyValue(TextElement.ForegroundProperty, refProp.Color);
                                    }
                                    else
                                    {
                                        // A null mapping becomes the exception the catch below
                                        // handles.
                                        throw new ArgumentOutOfRangeException();
                                    }
                                }
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            new TextRange(para.ContentStart, para.ContentEnd).ClearAllProperties();
                        }
                    }

                    this.DoEndChange();
                }
                catch (Exception e)
                {
                    ChangeBlockLog.Exception(e, "DoRecolor");
                    throw;
                }

                // The previous lock value is restored, so an outer rewrite keeps its lock.
                _lockpUdateTextProperty = prev;
            }
        }

        protected void ClearColors()
        {
            // Skipped while another rewrite holds the lock; runs with undo recording off.
            if (!_lockpUdateTextProperty && this.Document?.Blocks?.FirstBlock != null)
            {
                _lockpUdateTextProperty = true;
                bool undo_enabled = FormulaBoxUndoManager.EnableUndo(this, false);

                new TextRange(this.Document.Blocks.FirstBlock.ContentStart,
                    this.Document.Blocks.FirstBlock.ContentEnd).ClearAllProperties();

                FormulaBoxUndoManager.EnableUndo(this, undo_enabled);

                _lockpUdateTextProperty = false;
            }
        }

        protected void ClearAll()
        {
            this.Document = new FlowDocument();
        }

        protected void UpdateRichControlText(String text)
        {
            // Builds a fresh one-paragraph document carrying the control's font and alignment;
            // Stretch and other values keep the default alignment. Its text is set under the text
            // lock, then it is recoloured and the caret goes to the end.
            FlowDocument newDoc = new FlowDocument();

            // Line height doesn't work ok, the text is off if it is not 1
            newDoc.LineHeight = 1;

            Paragraph para = new Paragraph();
            para.FontWeight = this.FontWeight;
            para.FontSize = this.FontSize;
            para.FontStyle = this.FontStyle;
            para.TextDecorations = this.TextDecorations;
            para.FontFamily = this.FontFamily;

            switch (this.HorizontalContentAlignment)
            {
                case System.Windows.HorizontalAlignment.Right:
                    para.TextAlignment = TextAlignment.Right;
                    break;
                case System.Windows.HorizontalAlignment.Left:
                    para.TextAlignment = TextAlignment.Left;
                    break;
                case System.Windows.HorizontalAlignment.Center:
                    para.TextAlignment = TextAlignment.Center;
                    break;
            }

            newDoc.Blocks.Add(para);
            TextRange range = new TextRange(para.ContentStart, para.ContentEnd);
            range.ApplyPropertyValue(Inline.TextDecorationsProperty, this.TextDecorations);

            _lockpUdateTextProperty = true;
            this.Document = newDoc;
            range.Text = string.IsNullOrEmpty(text) ? string.Empty : text;

            ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            DoRecolor(_focused);
            this.Selection.Select(this.Document.ContentEnd, this.Document.ContentEnd);
            _lockpUdateTextProperty = false;
        }

        private bool HasTextDecorations(Font f)
        {
            // True for underline, double underline or strikethrough.
            return f.Underline.GetValueOrDefault() ||
                   f.DoubleUnderline.GetValueOrDefault() ||
                   f.Strikethrough.GetValueOrDefault();
        }

        protected double Zoom
        {
            get
            {
                return ViewModelsFactory.ZoomViewModel.Zoom;
            }
        }

        /// <summary>
        /// Double underline is drawn as Underline plus Baseline, which ProcessTextDecorations maps
        /// back, and accounting underlines are drawn like the plain ones. With no underline kind,
        /// the Underline and DoubleUnderline flags decide.
        /// </summary>
        private void ApplyTextDecorations(TextDecorationCollection textDecorations, Font f)
        {
            if ((f.Underline == true)
                    || (f.DoubleUnderline == true)
                    || (f.UnderlineKind != null && f.UnderlineKind != EFontUnderline.NONE))
            {
                switch (f.UnderlineKind)
                {
                    case EFontUnderline.SINGLE:
                    case EFontUnderline.SINGLE_ACCOUNTANT:
                        textDecorations.Add(System.Windows.TextDecorations.Underline);
                        break;
                    case EFontUnderline.DOUBLE:
                    case EFontUnderline.DOUBLE_ACCOUNTANT:
                        textDecorations.Add(System.Windows.TextDecorations.Underline);
                        textDecorations.Add(System.Windows.TextDecorations.Baseline);
                        break;
                    default:
                        {
                            if (f.UnderlineKind.GetValueOrDefault() == EFontUnderline.NONE)
                            {
                                if (f.Underline == true)
                                {
                                    textDecorations.Add(System.Windows.TextDecorations.Underline);
                                }

                                if (f.DoubleUnderline == true)
                                {
                                    textDecorations.Add(System.Windows.TextDecorations.Underline);
                                    textDecorations.Add(System.Windows.TextDecorations.Baseline);
                                }
                            }
                        }
                        break;
                }
            }

            if (f.Strikethrough == true)
            {
                textDecorations.Add(System.Windows.TextDecorations.Strikethrough);
            }
        }

        /// <summary>
        /// Sets the paragraph properties present in the font. Sizes are points: points × 96 / 72
        /// gives device-independent pixels, scaled by zoom, with 11 points when none is given; 11
        /// pt at zoom 1 is about 14.67.
        /// </summary>
        private void ApplyFontToParagraph(Paragraph para, Font f)
        {
            if (f.Bold == true)
            {
                para.FontWeight = FontWeights.Bold;
            }

            para.FontSize = this.Zoom *  f.Size.GetValueOrDefault(11) * 96 / 72;

            if (f.Italic != null)
            {
                para.FontStyle = (bool)f.Italic ? FontStyles.Italic : FontStyles.Normal;
            }

            para.TextDecorations = this.TextDecorations;

            if (f.Name != null)
            {
                para.FontFamily = new FontFamily(f.Name);
            }

            if (f.Color != null)
            {
                para.Foreground = new SolidColorBrush(this.MapColor(f.Color.Value));
            }

            if (this.HasTextDecorations(f))
            {
                TextDecorationCollection decorations = new TextDecorationCollection();
                this.ApplyTextDecorations(decorations, f);
                para.TextDecorations = decorations;
            }
        }

        /// <summary>
        /// Applies each font property present to the range. Decorations are applied
        /// unconditionally, so a font without them clears existing ones.
        /// </summary>
        protected void ApplyFontToTextRange(TextRange tr, Font f)
        {
            if (!string.IsNullOrEmpty(f.Name))
            {
                tr.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(f.Name));
            }

            if (f.Color != null)
            {
                tr.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(MapColor(f.Color.Value)));
            }

            if (f.Size != null)
            {
                tr.ApplyPropertyValue(TextElement.FontSizeProperty, this.Zoom * f.Size.Value * 96 / 72);
            }

            if (f.Bold != null)
            {
                tr.ApplyPropertyValue(TextElement.FontWeightProperty,
                (bool)f.Bold ? FontWeights.Bold : FontWeights.Normal);
            }

            if (f.Italic != null)
            {
                tr.ApplyPropertyValue(TextElement.FontStyleProperty,
                (bool)f.Italic ? FontStyles.Italic : FontStyles.Normal);
            }

            TextDecorationCollection textDecorations = new TextDecorationCollection();
            this.ApplyTextDecorations(textDecorations, f);
            tr.ApplyPropertyValue(Inline.TextDecorationsProperty, textDecorations);

            // Subscript and superscript use half the size: 10 pt at zoom 1 becomes 5 × 96 / 72,
            // about 6.67.
            switch (f.VerticalAlign.GetValueOrDefault())
            {
                case EFontVertAlign.BASELINE:
                    tr.ApplyPropertyValue(Inline.BaselineAlignmentProperty, BaselineAlignment.Baseline);
                    break;
                case EFontVertAlign.SUBSCRIPT:
                    tr.ApplyPropertyValue(Inline.BaselineAlignmentProperty, BaselineAlignment.Subscript);
                    tr.ApplyPropertyValue(TextElement.FontSizeProperty, this.Zoom * (f.Size.Value / 2) * 96 / 72);
                    break;
                case EFontVertAlign.SUPERSCRIPT:
                    tr.ApplyPropertyValue(Inline.BaselineAlignmentProperty, BaselineAlignment.Superscript);
                    tr.ApplyPropertyValue(TextElement.FontSizeProperty, this.Zoom * (f.Size.Value / 2) * 96 / 72);
                    break;
            }
        }

        /// <summary>
        /// Splits a run into one run per line, all sharing its format: "a\nb\n" gives "a", "b" and
        /// "". A null run becomes one empty run with a default font, and text without '\n' comes
        /// back as the single element.
        /// </summary>
        protected List<FormattedTextRun> BreakOnLines(FormattedTextRun r)
        {
            if (r == null)
            {
                r = new FormattedTextRun() { Text = string.Empty, Format = new Font() };
            }

            if (r.Text == null || r.Text.IndexOf('\n') == -1)
            {
                return new List<FormattedTextRun> { r };
            }

            String[] vals = r.Text.Split('\n');
            List<FormattedTextRun> ret = new List<FormattedTextRun>();

            foreach (String s in vals)
            {
                ret.Add(new FormattedTextRun() { Text = s, Format = r.Format});
            }

            return ret;
        }

        /// <summary>
        /// Subclass hook; true makes the paragraph colour come from the theme-invariant resource.
        /// </summary>
        protected virtual bool NeedRemappingColorsForThemes()
        {
            return false;
        }

        protected Color MapColor(Color col)
        {
            // Returns the cached view colour. The first lookup asks the engine and records the
            // pair both ways, so UnMapColor can invert it.
            if (_docToViewColorMap.ContainsKey(col))
            {
                return _docToViewColorMap[col];
            }

            Color mappedColor = ExcelLib.RemapColor(col);
            _docToViewColorMap.Add(col, mappedColor);
            _viewToDocColorMap.Add(mappedColor, col);

            return mappedColor;
        }

        protected Color? UnMapColor(Color? col)
        {
            // Colours never mapped come back as they are; null stays null.
            if (col == null)
            {
                return null;
            }

            return _viewToDocColorMap.ContainsKey((Color)col)
                ? _viewToDocColorMap[(Color)col] : col;
        }

        /// <summary>
        /// Creates a Run holding r's text at insertPosition, where a null position leaves adding it
        /// to the caller, then copies the format. An exception while formatting is swallowed and
        /// the run is returned with the formatting set so far.
        /// </summary>
        protected Run ConvertToRun(FormattedTextRun r, Font paragraphFont, TextPointer insertPosition)
        {
            Run run = new Run(r.Text, insertPosition);

            try
            {
                if (r.Format != null)
                {
                    if (!string.IsNullOrEmpty(r.Format.Name))
                    {
                        run.FontFamily = new FontFamily(r.Format.Name);
                    }

                    if (r.Format.Color != null)
                    {
                        run.Foreground = new SolidColorBrush(this.MapColor((Color) r.Format.Color));
                    }

                    if (r.Format.Size != null)
                    {
                        run.FontSize = this.Zoom *(double)r.Format.Size * 96 / 72;
                    }

                    if (r.Format.Bold == true)
                    {
                        run.FontWeight = FontWeights.Bold;
                    }

                    if (r.Format.Italic != null)
                    {
                        run.FontStyle = (bool)r.Format.Italic ? FontStyles.Italic : FontStyles.Normal;
                    }

                    if (this.HasTextDecorations(r.Format))
                    {
                        TextDecorationCollection decorations = new TextDecorationCollection();
                        this.ApplyTextDecorations(decorations, r.Format);
                        run.TextDecorations = decorations;
                    }
                }

                // Sub- and superscript take half the size of the run, else of the paragraph font,
                // else of 11 points.
                EFontVertAlign alignment = r.Format?.VerticalAlign ?? paragraphFont?.VerticalAlign ?? EFontVertAlign.BASELINE;

                switch (alignment)
                {
                    case EFontVertAlign.BASELINE:
                        run.BaselineAlignment = BaselineAlignment.Baseline;
                        break;
                    case EFontVertAlign.SUBSCRIPT:
                        run.BaselineAlignment = BaselineAlignment.Subscript;
                        run.FontSize = this.Zoom * (r.Format?.Size ?? (paragraphFont == null ? 11 : paragraphFont.Size.Value)) / 2 * 96 / 72;
                        break;
                    case EFontVertAlign.SUPERSCRIPT:
                        run.BaselineAlignment = BaselineAlignment.Superscript;
                        run.FontSize = this.Zoom * (r.Format?.Size ?? (paragraphFont == null ? 11 : paragraphFont.Size.Value)) / 2 * 96 / 72;
                        break;
                }
            }
            catch { }

            return run;
        }

        /// <summary>
        /// Rebuilds the document in place in one change block from TextWithFormat runs. The
        /// paragraph font is the given paragraph font or, in formula mode, the first run's format.
        /// Line height equals the font size.
        /// </summary>
        protected void UpdateRichControlText(TextWithFormat text)
        {
            this.BeginChange();

            try
            {
                this.Document.Blocks.Clear();

                // Line height doesn't work ok, the text is off if it is not 1
                this.Document.LineHeight = 1.0;

                Paragraph para = new Paragraph();
                para.Foreground = GetParagraphDefaultBrush();

                if (text.ParagraphFont != null)
                {
                    this.ApplyFontToParagraph(para, text.ParagraphFont);
                }
                else if (IsEditingFormula && text.Runs.Count > 0 && text.Runs[0].Format != null)
                {
                    this.ApplyFontToParagraph(para, text.Runs[0].Format);
                }

                switch (this.HorizontalContentAlignment)
                {
                    case System.Windows.HorizontalAlignment.Right:
                        para.TextAlignment = TextAlignment.Right;
                        break;
                    case System.Windows.HorizontalAlignment.Left:
                        para.TextAlignment = TextAlignment.Left;
                        break;
                    case System.Windows.HorizontalAlignment.Center:
                        para.TextAlignment = TextAlignment.Center;
                        break;
                }

                para.LineHeight = para.FontSize;
                this.Document.Blocks.Add(para);

                foreach (FormattedTextRun r in text.Runs)
                {
                    bool isFirst = false;

                    foreach (FormattedTextRun lineRun in BreakOnLines(r))
                    {
                        if (isFirst)
                        {
                            para.Inlines.Add(new LineBreak());
                        }

                        para.Inlines.Add(ConvertToRun(lineRun, text.ParagraphFont, null));
                        isFirst = true;
                    }
                }

                // The caret goes to the end and the behavior is told, so its snapshot matches the
                // new text.
                this.Selection.Select(this.Document.Blocks.LastBlock.ContentEnd, this.Document.Blocks.LastBlock.ContentEnd);

                _editingBehavior.OnSelectionChanged(this, null);
                this.DoEndChange();
            }
            catch (Exception e)
            {
                ChangeBlockLog.Exception(e, "UpdateRichControlText");
                throw;
            }
        }

        /// <summary>
        /// Turns WPF decorations back into font flags: Baseline means double underline and
        /// Underline single. Later entries win, so Underline followed by Baseline, as
        /// ApplyTextDecorations writes them, gives double.
        /// </summary>
        protected void ProcessTextDecorations(TextDecorationCollection textDecorations, Font f)
        {
            foreach (var dc in textDecorations)
            {
                if (dc == System.Windows.TextDecorations.Strikethrough[0])
                {
                    f.Strikethrough = true;
                }

                if (dc == System.Windows.TextDecorations.Baseline[0])
                {
                    f.UnderlineKind = EFontUnderline.DOUBLE;
                    f.DoubleUnderline = true;
                    f.Underline = false;
                }
                else if (dc == System.Windows.TextDecorations.Underline[0])
                {
                    f.UnderlineKind = EFontUnderline.SINGLE;
                    f.DoubleUnderline = false;
                    f.Underline = true;
                }
            }
        }

        /// <summary>
        /// Inverse of ConvertToRun. Pixel size goes back to points without zoom, rounded, so 14.67
        /// px at zoom 1 gives 11. Decorations of the parent span, or else the paragraph, are read
        /// before the inline's own, and sub- and superscript sizes are doubled back.
        /// </summary>
        protected Font GetRunFormat(Inline inline, Inline parentInline)
        {
            Font f = new Font();
            f.Name = inline.FontFamily?.Source;
            f.Size = Math.Round((double)inline.FontSize * 72 / 96 / this.Zoom);
            f.Strikethrough = false;
            f.DoubleUnderline = false;
            f.Underline = false;
            f.UnderlineKind = EFontUnderline.NONE;

            if (parentInline != null)
            {
                this.ProcessTextDecorations(parentInline.TextDecorations, f);
            }
            else if (inline.Parent is Paragraph)
            {
                Paragraph para = (Paragraph)inline.Parent;

                if (para.TextDecorations != null)
                {
                    this.ProcessTextDecorations(para.TextDecorations, f);
                }
            }

            this.ProcessTextDecorations(inline.TextDecorations, f);
            f.Bold = (inline.FontWeight == FontWeights.Bold);
            // Unmapped so the stored value is the document colour.
            f.Color = UnMapColor(((inline.Foreground as SolidColorBrush)?.Color));

            f.Italic = (inline.FontStyle == FontStyles.Italic);

            if (inline.BaselineAlignment == BaselineAlignment.Subscript)
            {
                f.VerticalAlign = EFontVertAlign.SUBSCRIPT;
                f.Size = Math.Round((double)inline.FontSize * 2 * 72 / 96 / this.Zoom);
            }
            else if (inline.BaselineAlignment == BaselineAlignment.Superscript)
            {
                f.VerticalAlign = EFontVertAlign.SUPERSCRIPT;
                f.Size = Math.Round((double)inline.FontSize * 2 * 72 / 96 / this.Zoom);
            }
            else
            {
                f.VerticalAlign = EFontVertAlign.BASELINE;
            }

            return (f);
        }

        /// <summary>
        /// Flattens inlines into runs. Adjacent Runs with equal fonts merge and tabs become spaces.
        /// Spans are walked with the span as parent, and a LineBreak appends "\n" to the last run
        /// or starts an unformatted run.
        /// </summary>
        protected void ProcessInlines(InlineCollection inlines, TextWithFormat ret, Inline parentInline)
        {
            foreach (Inline inline in inlines)
            {
                Run r = inline as Run;

                if (r != null)
                {
                    Font f = GetRunFormat(inline, parentInline);

                    if (ret.Runs.Count > 0 &&
                        ((Font)f).Equals(ret.Runs[ret.Runs.Count - 1].Format))
                    {
                        // add the text to the previous, equal chunk
                        ret.Runs[ret.Runs.Count - 1].Text += r.Text.Replace('\t', ' ');
                    }
                    else
                    {
                        ret.Runs.Add(new FormattedTextRun() { Text = r.Text.Replace('\t', ' '), Format = f });
                    }
                }
                else
                {
                    Span span = inline as Span;

                    if (span != null)
                    {
                        ProcessInlines(span.Inlines, ret, span);
                    }
                    else
                    {
                        if (inline is LineBreak)
                        {
                            if (ret.Runs.Count > 0)
                            {
                                ret.Runs[ret.Runs.Count - 1].Text += "\n";
                            }
                            else
                            {
                                ret.Runs.Add(new FormattedTextRun() { Text = "\n" });
                            }
                        }
                    }
                }
            }
        }

        protected TextWithFormat BuildRichTextFromControl()
        {
            return BuildRichTextFromDocument(this.Document);
        }

        /// <summary>
        /// Paragraphs are joined with "\n" and other blocks are skipped. An empty document yields
        /// one empty run, so callers get at least one.
        /// </summary>
        protected TextWithFormat BuildRichTextFromDocument(FlowDocument doc)
        {
            TextWithFormat ret = new TextWithFormat();
            ret.Runs = new List<FormattedTextRun>();

            foreach (Block block in doc.Blocks)
            {
                Paragraph para = block as Paragraph;

                if (para != null)
                {
                    if (ret.Runs.Count > 0)
                    {
                        // insert a \n as a separate character
                        ret.Runs[ret.Runs.Count - 1].Text += "\n";
                    }
                    
                    ProcessInlines(para.Inlines, ret, null);
                }
            }

            if (ret.Runs.Count == 0)
            {
                ret.Runs.Add(new FormattedTextRun() { Text = string.Empty, Format = new Font() });
            }

            return ret;
        }

        // strip a position and move it to run end if needed
        // then build the string from doc start to the position asked
        protected TextRange MapStringPosToTextRange(int start, int len = 0)
        {
            int currPos = 0;
            TextPointer startMap = null;
            TextPointer endMap = null;

            // Walks the paragraphs' direct inlines, counting Run text lengths and a LineBreak as
            // Environment.NewLine.Length; other inlines and paragraph boundaries add nothing. The
            // first inline reaching start anchors the start, and the first reaching start + len
            // the end. Example: runs "=SUM(" and "A1", start 5, len 2: the start lands at offset 5
            // of the first run, the end at offset 2 of the second.
            foreach (Block block in this.Document.Blocks)
            {
                Paragraph para = block as Paragraph;

                if (para != null)
                {
                    foreach (Inline inline in para.Inlines)
                    {
                        int len2 = 0;
                        Run r = inline as Run;

                        if (r != null)
                        {
                            len2 = (r.Text != null ? r.Text.Length : 0);
                        }

                        if (inline is LineBreak)
                        {
                            len2 = Environment.NewLine.Length;
                        }

                        if (currPos + len2 < start)
                        {
                            currPos += len2;
                        }
                        else
                        {
                            if (startMap == null)
                            {
                                startMap = inline.ContentStart.GetPositionAtOffset(start - currPos);
                            }

                            if (currPos + len2 < start + len)
                            {
                                currPos += len2;
                            }
                            else
                            {
                                if (endMap == null)
                                {
                                    endMap = inline.ContentStart.GetPositionAtOffset(len + start - currPos);

                                    if (startMap != null && endMap != null)
                                    {
                                        return new TextRange(startMap, endMap);
                                    }
                                    else
                                    {
                                        return null; // array out of bounds
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // When the loop ends without an end position, a found start runs to the end of the
            // last block, and no start gives an empty range there. A document without blocks gives
            // its whole range.
            if (this.Document.Blocks.LastBlock != null)
            {
                if (startMap != null)
                {
                    return new TextRange(startMap, this.Document.Blocks.LastBlock.ContentEnd);
                }
                else
                {
                    return new TextRange(this.Document.Blocks.LastBlock.ContentEnd, this.Document.Blocks.LastBlock.ContentEnd);
                }
            }

            return new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
        }

        // return the substring from start of editable content
        // the selection contains char index and the offset, e.g. \n is counted as two
        // so here we need the position of the selection wich is
        // selection start + selection length
        private String TextFromStartToSelection(bool move_to_end_of_current_ref)
        {
            int len = 0;


            // Extends the text to the end of the reference holding the caret. References are taken
            // as ordered by position: the scan stops at the first one ending after the caret. In
            // "=A1+B22", caret 5 inside B22 (position 4, length 3) gives len 2 and the whole text;
            // caret 3 stops at B22 and gives "=A1".
            if (move_to_end_of_current_ref)
            {
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                List<ReferenceProperties> references = ViewModelsFactory.RefSelectionViewModel.AllReferences;
                int selectionStart = this.SelectionStart;

                foreach (ReferenceProperties r in references)
                {
                    if (r.TextPos <= selectionStart &&
                        selectionStart < r.TextPos + r.TextLen)
                    {
                        // move the selection to the end of this reference, because the reference could be edited and the selection changed and the reference recalculated
                        len = r.TextPos + r.TextLen - selectionStart;
                        break;
                    }
                    else if (selectionStart < r.TextPos + r.TextLen)
                    {
                        break;
                    }
                }
            }

            // The offset is in TextPointer symbols; past the document end it falls back to
            // ContentEnd.
            TextPointer p = this.Selection.Start.GetPositionAtOffset(len);

            if (p == null)
            {
                p = this.Document.ContentEnd;
            }

            return new TextRange(this.Document.ContentStart, p).Text;
        }

        private bool IsFuncPrefix(String text)
        {
            // Text starting with '=', '{', '-' or '+' counts as a formula, so "-5" and "+A1" do
            // too.
            return !String.IsNullOrEmpty(text) &&
                   (text[0] == '=' ||
                    text[0] == '{' ||
                    text[0] == '-' ||
                    text[0] == '+');
        }

        /// <summary>
        /// Subclass hook, called on sheet changes while browsing.
        /// </summary>
        protected virtual void UpdateOnSheetChange()
        {
        }

        private void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs args)
        {
            // Acts only while a browse is in progress.
            if (_inBrowse)
            {
                UpdateOnSheetChange();
                _tempLostFocus = false;

                if (_focused)
                {
                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                }
            }
        }

        private void GlobalControlEvents_LastFormulaBoxShouldTakeFocus(object sender, EventArgs e)
        {
            if (this == FormulaBoxBase._last_focused)
            {
                Keyboard.Focus(this);
            }
        }

        private void GlobalControlEvents_FinishedCellEditing(object sender, BooleanEventArgs args)
        {
            // Editing was finished elsewhere: the behavior is deactivated and the session ended
            // with a reset.
            _editingBehavior.Deactivate();
            this.UpdateOnEndEditing(true);
            _focused = false;
        }

        private void DoEnterCurrentDate(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            setTextInTheBox(DateTime.Now.ToShortDateString());
        }

        private void DoEnterCurrentTime(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            setTextInTheBox(DateTime.Now.ToShortTimeString());
        }

        /// <summary>
        /// Copies the cell above the active one; on row 1 the decremented row is 0 and nothing is
        /// copied.
        /// </summary>
        private void DoCopyValueFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            CellAddress currentCellAdd = ExcelLibInterop.ExcelLib.CurrentSelection.Range.ActiveCell;
            
            CellAddress cellAddAbove = currentCellAdd;
            if (--cellAddAbove.Row > 0)
            {
                setTextInTheBox(ExcelLibInterop.ExcelLib.GetCellTextDisplayValue(cellAddAbove));
            }
        }

        private void DoCopyFormulaFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            CellAddress currentCellAdd = ExcelLibInterop.ExcelLib.CurrentSelection.Range.ActiveCell;

            CellAddress cellAddAbove = currentCellAdd;

            if (--cellAddAbove.Row > 0)
            {
                setTextInTheBox(ExcelLibInterop.ExcelLib.GetCellFormulaValue(cellAddAbove));
            }
        }

        protected String ControlText()
        {
            // Comes from the behavior's snapshot, not the live document.
            return _editingBehavior.PlainText();
        }

        protected void SetControlText(string text, bool recolor)
        {
            // The snapshot is reset before the content from the first to the last block is
            // replaced; at least one block is required.
            _editingBehavior.Reset();
            var blocks = this.Document.Blocks;
            TextRange range = new TextRange(blocks.FirstBlock.ContentStart, blocks.LastBlock.ContentEnd);
            range.Text = text;
            
            if (recolor)
            {
                DoRecolor(_focused);
            }
        }

        /// <summary>
        /// Replaces the selection with val, null as empty, and collapses the caret after it in one
        /// change block.
        /// </summary>
        private void setTextInTheBox(String val)
        {
            this.BeginChange();

            try
            {
                this.Selection.Text = (val == null) ? String.Empty : val;
                this.Selection.Select(this.Selection.End, this.Selection.End);
                this.DoEndChange();
            }
            catch (Exception e)
            {
                ChangeBlockLog.Exception(e, "setTextInTheBox");
                throw;
            }
        }
        
        #region edit mode logic
        private void DoSwitchEditingMode(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles between edit and enter mode; with no mode it becomes edit.
            if (this.EditMode == true)
            {
                this.EditMode = false;
            }
            else
            {
                this.EditMode = true;
            }

            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Maps key and modifiers of the arrow-key gestures in the app's reference-selection
        /// bindings to their bindings; other gestures are ignored.
        /// </summary>
        private Dictionary<KeyValuePair<Key, ModifierKeys>, InputBinding> constructInputDictionary()
        {
            var ret = new Dictionary<KeyValuePair<Key, ModifierKeys>, InputBinding>();

            foreach (InputBinding b in Application.Current.Resources["FormulaBoxRefSelectionKeyBindings"] as InputBindingCollection)
            {
                KeyGesture gesture = b.Gesture as KeyGesture;
                if (gesture != null)
                {
                    if (gesture.Key == Key.Left || gesture.Key == Key.Right || gesture.Key == Key.Up || gesture.Key == Key.Down)
                    {
                        ret.Add(new KeyValuePair<Key, ModifierKeys>(gesture.Key, gesture.Modifiers), b);
                    }
                }
            }

            return ret;
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // When the edit gate refuses, the input is swallowed; otherwise updates resume and
            // undo recording returns.
            if (!MiraLor.Commands.BeginEditGate.TryPassTextEditGate())
            {
                e.Handled = true;
                return;
            }

            _imeBlockUpdates = false;
            FormulaBoxUndoManager.EnableUndo(this, true);
        }

        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            // Composition started: text and selection handlers pause and undo recording stops
            // until text input arrives.
            _imeBlockUpdates = true;
            FormulaBoxUndoManager.EnableUndo(this, false);
        }

        #region context menu

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Formula mode uses the default menu. Text mode uses the two-part menu and attaches
            // the formatting toolbar when it is not attached yet. _focused is cleared before the
            // popup is shown.
            if (IsEditingFormula)
            {
                ContextMenu cm = System.Windows.Application.Current.Resources["OfficeSuiteDefaultContextMenu"] as ContextMenu;

                MiraLor.ContextPopupService.SetContextMenu(this, cm);
            }
            else
            {
                MiraLor.TwoPartContextMenu cm = Application.Current.Resources["FormulaEditContextMenu"] as MiraLor.TwoPartContextMenu;
                FrameworkElement clArm = Application.Current.Resources["FormulaEditContextToolbar"] as FrameworkElement;

                if (cm != null)
                {
                    if (clArm != cm.AdditionalPart)
                    {
                        cm.AdditionalPart = clArm;
                    }
                }

                MiraLor.ContextPopupService.SetContextMenu(this, cm);
            }

            _focused = false;
            MiraLor.ContextPopupService.ShowPopup(this, new MiraLor.ContextPopupEventArgs(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y));
            e.Handled = true;
            base.OnContextMenuOpening(e);
        }
        #endregion contex menu
        
        protected virtual void UpdatePosition()
        {
        }

        #region undo / redo
        private void HasUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FormulaBoxUndoManager.CanUndo(this);
            e.Handled = true;
        }

        private void OnUndo(object sender, ExecutedRoutedEventArgs e)
        {
            // Undo is broadcast, and this box runs it through its FormulaBoxUndoRedo handler. An
            // unfocused box in formula mode then loses its colouring.
            if (FormulaBoxUndoManager.CanUndo(this))
            {
                GlobalControlEvents.OnFormulaBoxUndoRedo(
                    this, new UndoRedoEventArgs() { IsUndo = true });

                if (_isEditingFormula && !_focused)
                {
                    bool undo_enabled = FormulaBoxUndoManager.EnableUndo(this, false);
                    this.ClearColors();
                    FormulaBoxUndoManager.EnableUndo(this, undo_enabled);
                }
            }
        }

        private void HasRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FormulaBoxUndoManager.CanRedo(this);
            e.Handled = true;
        }

        private void OnRedo(object sender, ExecutedRoutedEventArgs e)
        {
            if (FormulaBoxUndoManager.CanRedo(this))
            {
                GlobalControlEvents.OnFormulaBoxUndoRedo(
                    this, new UndoRedoEventArgs() { IsUndo = false });
            }
        }

        protected void DoFormulaBoxUndoRedo(bool isUndo)
        {
            if (isUndo)
            {
                FormulaBoxUndoManager.Undo(this);
            }
            else
            {
                FormulaBoxUndoManager.Redo(this);
            }
        }

        protected void DoEndChange()
        {
                base.EndChange();
        }

        private void GlobalControlEvents_FormulaBoxUndoRedo(object sender, UndoRedoEventArgs e)
        {
            DoFormulaBoxUndoRedo(e.IsUndo);
        }

        private void GlobalControlEvents_FormulaBoxUndoRedoState(object sender, UndoRedoStateEventArgs e)
        {
            // Reports undo and redo availability for this box.
            e.CanUndo = FormulaBoxUndoManager.CanUndo(this);
            e.CanRedo = FormulaBoxUndoManager.CanRedo(this);
        }
        #endregion

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Popups follow the window; the validation list is closed instead.
            this.UpdateFunctionsArgsPopupVisibility();
            this.UpdateFunctionsPopupVisibility();
            this.UpdateValidationValuesPopupLocation();
        }

        /// <summary>
        /// Closes the four popups while the app is inactive; activation reopens only the function
        /// popups, according to their flags.
        /// </summary>
        private void OnApplicationDeactivated(object sender, EventArgs e)
        {
            if (this.functionArgsPopup != null)
            {
                this.functionArgsPopup.IsOpen = false;
            }

            if (this.functionsPopup != null)
            {
                this.functionsPopup.IsOpen = false;
            }

            if (this.evalPopup != null)
            {
                this.evalPopup.IsOpen = false;
            }

            if (this.validationValuesPopup != null)
            {
                this.validationValuesPopup.IsOpen = false;
            }
        }

        private void OnApplicationActivated(object sender, EventArgs e)
        {
            this.UpdateFunctionsArgsPopupVisibility();
            this.UpdateFunctionsPopupVisibility();
        }

        private void GlobalControlEvents_ThemeChanged(object sender, EventArgs args)
        {
            // The colour maps are emptied and the text rebuilt, so colours are remapped for the
            // new theme.
            _docToViewColorMap.Clear();
            _viewToDocColorMap.Clear();

            this.TryToUpdateText(this.TextWithFormat);
        }
    }
}
