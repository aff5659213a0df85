using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ExcelApp;
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Spreadsheet.Views;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The formula bar and the in-place editor's shared state: the text of the cell being edited (with its formatting),
    /// the cell, whether the bar or the in-place box is editing it and whether the text was changed; the functions that
    /// the typed name filters, for the functions popup. Ending an edit goes through the editors' commands and events.
    /// </summary>
    public class FormulaBoxViewModel : IFormulaBoxViewModel
    {
        private string formulaText = string.Empty;
        private bool inPlaceEditVisible;
        private bool boxIsBeingEdited;
        private TextWithFormat textWithFormat;
        private CellAddress editedCell;
        private CollectionViewSource filteredFunctionNames;
        private string formulaPrefix;
        private List<string> functionNames;
        private bool isExpanded;
        private string selectionName;
        private DefinedNamesWithCategoryViewModel definedNames;

        public event PropertyChangedEventHandler PropertyChanged;

        public string FormulaText
        {
            get => formulaText;
            set
            {
                if (formulaText != value)
                {
                    formulaText = value ?? string.Empty;
                    OnPropertyChanged(nameof(FormulaText));
                    GlobalControlEvents.OnFormulaTextChanged(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>The text with its character formatting, as the editor last built it.</summary>
        public TextWithFormat TextWithFormat
        {
            get => textWithFormat;
            set
            {
                textWithFormat = value;
                OnPropertyChanged(nameof(TextWithFormat));
            }
        }

        /// <summary>The user changed the text since the edit began.</summary>
        public bool IsModified { get; set; }

        public bool InPlaceEditVisible
        {
            get => inPlaceEditVisible;
            set
            {
                if (inPlaceEditVisible != value)
                {
                    inPlaceEditVisible = value;
                    OnPropertyChanged(nameof(InPlaceEditVisible));
                }
            }
        }

        public bool BoxIsBeingEdited
        {
            get => boxIsBeingEdited;
            set
            {
                if (boxIsBeingEdited != value)
                {
                    boxIsBeingEdited = value;
                    OnPropertyChanged(nameof(BoxIsBeingEdited));
                }
            }
        }

        /// <summary>The cell whose text is being edited; null outside an edit. Its box in the sheet's view (EditedCellBox) places the in-cell editor.</summary>
        public CellAddress EditedCell
        {
            get => editedCell;
            set
            {
                editedCell = value;
                EditedCellBox = value == null || ExcelLib.baseView == null ? Rect.Empty : ExcelLib.baseView.CellBoundingBox(value, true);
                OnPropertyChanged(nameof(EditedCellBox));
            }
        }

        public Rect EditedCellBox { get; private set; } = Rect.Empty;

        /// <summary>True while an edit is being cancelled, so that the editors end it without committing.</summary>
        public bool CancelingEdit { get; private set; }

        /// <summary>The in-place editor starts in edit mode (arrows move the caret) rather than enter mode.</summary>
        public bool EditMode { get; set; }

        /// <summary>The name box's text: the selection's defined name, else its address.</summary>
        public string SelectionName
        {
            get => selectionName;
            private set
            {
                selectionName = value;
                OnPropertyChanged(nameof(SelectionName));
            }
        }

        /// <summary>The name box's drop-down list: the workbook's defined names, table names and the others each under its section.</summary>
        public DefinedNamesWithCategoryViewModel DefinedNames
        {
            get => definedNames;
            private set
            {
                definedNames = value;
                OnPropertyChanged(nameof(DefinedNames));
            }
        }

        /// <summary>The functions whose names match the typed prefix; the editors clear it when they leave a function name.</summary>
        public CollectionViewSource FilteredFunctionNames
        {
            get => filteredFunctionNames;
            set
            {
                filteredFunctionNames = value;
                OnPropertyChanged(nameof(FilteredFunctionNames));
            }
        }

        /// <summary>The name being typed in a formula (the editors' FormulaPrefix): FilteredFunctionNames gets the engine's functions that begin with it.</summary>
        public string FormulaPrefix
        {
            get => formulaPrefix;
            set
            {
                formulaPrefix = value ?? string.Empty;
                functionNames ??= ExcelLib.GetFunctionNames();
                FilteredFunctionNames = new CollectionViewSource
                {
                    Source = functionNames.Where(name => name.StartsWith(formulaPrefix, StringComparison.OrdinalIgnoreCase)).Select(name => new FunctionUIData { Name = name }).ToList()
                };
            }
        }

        public FormulaBoxViewModel()
        {
            GlobalControlEvents.RequestCellEditing += OnRequestCellEditing;
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
            GlobalControlEvents.FormulaBoxEditorUpdate += OnFormulaBoxEditorUpdate;
            GlobalControlEvents.DocumentLoaded += OnDefinedNamesChanged;
            GlobalControlEvents.DefinedNamesChanged += OnDefinedNamesChanged;
        }

        public void Initialize(ExcelViewModel parent)
        {
        }

        /// <summary>
        /// Typing on the sheet, or a cell's drop-down, starts the in-cell editor on the cell, with the typed text (which
        /// counts as a change) or the cell's own; typed text starts in enter mode, where arrows pick references.
        /// </summary>
        private void OnRequestCellEditing(object sender, RequestCellEditingEventArgs e)
        {
            if (e.InitialText != null)
            {
                TextWithFormat = TextWithFormat.Create(e.InitialText, null);
                FormulaText = e.InitialText;
            }
            IsModified = e.InitialText != null || e.MarkAsModified;
            EditMode = e.EditMode ?? false;
            EditedCell = e.Cell;
            InPlaceEditVisible = true;
        }

        /// <summary>Outside an edit the bars show the new active cell's text; the name box shows the selection's name or address.</summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExcelRange range = ExcelLib.ActiveRange;
            if (range != null)
            {
                string name = ExcelLib.GetNameForAddress(range.AbsoluteFullAddress);
                SelectionName = string.IsNullOrEmpty(name) ? range.Address : name;
            }
            CellAddress cell = range?.ActiveCell;
            if (EditedCell == null && cell != null)
            {
                SetFormulaText(ExcelLib.GetCellFormulaValue(cell), false);
                TextWithFormat = TextWithFormat.Create(FormulaText, null);
            }
        }

        /// <summary>A loaded workbook, or a name added, changed or deleted, lists the engine's defined names anew.</summary>
        private void OnDefinedNamesChanged(object sender, EventArgs e)
        {
            var names = new List<NameData>();
            for (int i = 0, count = ExcelLib.GetDefinedNameCount(); i < count; i++)
            {
                var data = new NameData();
                if (ExcelLib.GetDefinedName(i, data))
                    names.Add(data);
            }
            DefinedNames = new DefinedNamesWithCategoryViewModel(names);
        }

        /// <summary>What an editor's user types is the edit's text, which a commit hands to the engine.</summary>
        private void OnFormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e)
        {
            if (e.newState != null)
            {
                SetFormulaText(e.newState.Text(), true);
            }
        }

        public void Shutdown(ExcelViewModel parent)
        {
            EndEditing();
        }

        /// <summary>Shows the text of the active cell (modified false) or text that an editor set (modified true).</summary>
        public void SetFormulaText(string text, bool modified)
        {
            FormulaText = text;
            IsModified = modified;
        }

        public void CancelEditing()
        {
            CancelingEdit = true;
            try
            {
                ExcelLib.EndCellEditing();
                EndEditing();
                GlobalControlEvents.OnFinishedCellEditing(this, new BooleanEventArgs(false));
            }
            finally
            {
                CancelingEdit = false;
            }
        }

        /// <summary>Commits a changed text through the editor that has the focus, as the editors themselves do.</summary>
        public void ApplyEditing()
        {
            IInputElement target = Keyboard.FocusedElement;
            if (IsModified && ExcelCommands.ApplyTextChanges.CanExecute(null, target))
            {
                ExcelCommands.ApplyTextChanges.Execute(null, target);
            }

            EndEditing();
        }

        internal void DoCancelChanges(object sender, ExecutedRoutedEventArgs e)
        {
            CancelEditing();
            e.Handled = true;
        }

        internal void CanCancelChanges(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = BoxIsBeingEdited || InPlaceEditVisible;
            e.Handled = true;
        }

        internal void DoCommitEditing(object sender, ExecutedRoutedEventArgs e)
        {
            ApplyEditing();
            e.Handled = true;
        }

        internal void CanCommitChanges(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = BoxIsBeingEdited || InPlaceEditVisible;
            e.Handled = true;
        }

        /// <summary>
        /// The command's parameter names the function; the editor that is editing inserts it. Outside an edit (the
        /// Formulas tab's button, the formula bar's function list) the formula bar takes the focus first and edits the
        /// cell, with the function where one is named; where none is (the Formulas tab's button) the formula bar's
        /// function list opens.
        /// </summary>
        internal void DoInsertFunction(object sender, ExecutedRoutedEventArgs e)
        {
            if (!BoxIsBeingEdited && !InPlaceEditVisible)
            {
                GlobalControlEvents.OnTopFormulaBoxShouldTakeFocus(this, EventArgs.Empty);
            }
            if (e.Parameter is string name)
            {
                GlobalControlEvents.OnRequestInsertFunction(this, new RequestInsertFunctionEventArgs { Name = name });
            }
            else
            {
                GlobalControlEvents.OnShowFunctions(this, EventArgs.Empty);
            }
            e.Handled = true;
        }

        internal void CanDoInsertFunction(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !ExcelLib.ProtectionForbidsSetActiveCellText();
            e.Handled = true;
        }

        internal void DoInsertAutoSumFunction(object sender, ExecutedRoutedEventArgs e)
        {
            GlobalControlEvents.OnRequestInsertAutoSumFunction(this, new RequestInsertFunctionEventArgs { Name = e.Parameter as string });
            e.Handled = true;
        }

        internal void CanInsertAutoSumFunction(object sender, CanExecuteRoutedEventArgs e)
        {
            CanDoInsertFunction(sender, e);
        }

        /// <summary>The formula bar shows several lines (expanded) or one.</summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>The formula bar and the in-place editor's commands run while the workbook can be changed.</summary>
        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true;
        }

        /// <summary>Starts editing the active cell in place, in edit mode unless the parameter says false.</summary>
        internal void DoEditCell(object sender, ExecutedRoutedEventArgs e)
        {
            if (!ExcelLib.ProtectionForbidsSetActiveCellText())
            {
                EditMode = e.Parameter as bool? ?? true;
                EditedCell = ExcelLib.ActiveRange?.ActiveCell;
                InPlaceEditVisible = true;
            }
            e.Handled = true;
        }

        /// <summary>Ctrl+Enter: the edited text goes into every cell of the selection.</summary>
        internal void DoSetRangeText(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.SetRangeText(FormulaText);
            FinishEditing();
            e.Handled = true;
        }

        /// <summary>The edited text goes into the cell, and the active cell moves the way the parameter says (Tab, arrows).</summary>
        internal void DoApplyTextChangesAndMoveActiveCell(object sender, ExecutedRoutedEventArgs e)
        {
            Commit();
            if (e.Parameter is SelectionMoveDirection direction)
            {
                ExcelCommands.MoveActiveCell.Execute(direction, Keyboard.FocusedElement);
            }
            e.Handled = true;
        }

        /// <summary>The edited text goes into the cell, and the active cell moves as Enter (or Shift+Enter) does.</summary>
        internal void DoApplyTextChangesAndMoveActiveCellOnEnter(object sender, ExecutedRoutedEventArgs e)
        {
            Commit();
            var move = e.Parameter is SelectionMoveDirection.NavigateBackwardInEnterDirection ? ExcelCommands.MoveCellOnShiftEnterKey : ExcelCommands.MoveCellOnEnterKey;
            move.Execute(null, Keyboard.FocusedElement);
            e.Handled = true;
        }

        internal void ToggleExpand(object sender, ExecutedRoutedEventArgs e)
        {
            IsExpanded = !IsExpanded;
            e.Handled = true;
        }

        internal void CanToggleExpand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>A changed text is set in the edited cell by the engine; the edit ends either way.</summary>
        private void Commit()
        {
            if (IsModified)
            {
                ExcelLib.SetActiveCellText(FormulaText);
            }
            FinishEditing();
        }

        private void FinishEditing()
        {
            ExcelLib.EndCellEditing();
            EndEditing();
            GlobalControlEvents.OnFinishedCellEditing(this, new BooleanEventArgs(true));
        }

        private void EndEditing()
        {
            BoxIsBeingEdited = false;
            InPlaceEditVisible = false;
            EditedCell = null;
            IsModified = false;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
