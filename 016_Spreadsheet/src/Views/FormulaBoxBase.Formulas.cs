/*
 * Formula-specific parts of the formula box: inserting a chosen function or defined name, the
 * name, argument and evaluation popups, and entering and leaving the engine's reference-selection
 * mode. It also rewrites references when a range is picked or changed on the sheet. Popups follow
 * one pattern: a Show… method records whether the popup is wanted, and an Update…Visibility method
 * opens it only when focused and unblocked, creating it lazily. Reference handlers set
 * _inReferenceChange or _inReferenceReplace around their edits so the behaviors keep reference
 * mode. Evaluation runs on a background task that is cancelled whenever the popup is requested
 * again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuareFen;
using System.Collections.Generic;
using System.Globalization;
using ExcelLibInterop;
using ViewModels = Spreadsheet.ViewModels;
using Spreadsheet.ViewModels;
using Spreadsheet.Views.FormulaBoxImpl;
using Spreadsheet.EventSources;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase
    {
        /// <summary>
        /// The getter returns an empty string. The setter replaces the partly typed name before the
        /// caret with the given function or defined name. It parses up to the caret for the prefix
        /// length, then selects from the prefix start through the next '(' and replaces that.
        /// Example: "=SU(A1)" with caret 3 has prefix "SU", start 1 and '(' at 3, so "SU(" becomes
        /// "SUM(".
        /// </summary>
        public string SelectedFunction
        {
        	get { return String.Empty; }
            set
            {
                // insert function 
                String fs = TextFromStartToSelection(false);

                formulaChecker.SetFormulaString(fs, fs.Length);
                Int32 len = formulaChecker.NameOrFunctionPrefix.Length;
                String fctrl = this.ControlText();
                Int32 start = this.SelectionStart - len;
                formulaChecker.CleanState();

                Int32 end = start;
                Boolean found_par = false;

                for (; end < fctrl.Length; end++)
                {
                    if (fctrl[end] == '(')
                    {
                        found_par = true;
                        break;
                    }
                }

                // Includes the '(' when found; otherwise the selection reaches the end of the
                // text, e.g. "=SU" with caret 3 selects the 2 characters "SU".
                this.Select(start, end - start + 1 - (found_par ? 0 : 1));
                ViewModels.FunctionUIData fui = ViewModels.ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.CurrentItem as ViewModels.FunctionUIData;

                // Defined names go in without '(' and close the name list; functions get '('
                // appended.
                if (fui != null &&
                    fui.IsDefinedName)
                {
                    this.SelectedText = value;
                    this.ShowFunctionsPopup(false);
                    this.UpdateFunctionsPopupVisibility();

                    if (this.functionsPopup != null)
                    {
                        this.functionsPopup.IsOpen = false;
                    }
                }
                else
                {
                    this.SelectedText = value + "(";
                }

                String txt = ControlText();
                
                // The new text is handed to the engine with the caret at its end.
                EnterSelectRefMode(txt, FormulaBoxBase._initialSheet, txt.Length, false, false, false, true);
                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                
                // Puts the caret just after the inserted text, taking the selection's text length
                // as the inserted length.
                this.Select(start + this.Selection.Text.Length, 0);
            }
        }

        /// <summary>
        /// Returns the plain address, or the sheet-qualified one when a sheet name is given, and a
        /// defined name for the absolute address in preference to both.
        /// </summary>
        private String RangeNameOrAddress(ExcelRange range, String sheetName)
        {
            String ret = range.Address;
            
            if (!String.IsNullOrEmpty(sheetName))
            {
                ret = range.FullAddress;
            }

            String name = ViewModels.ViewModelsFactory.DocumentViewModel.GetNameForAddress(range.AbsoluteFullAddress);

            if (!String.IsNullOrEmpty(name))
            {
                ret = name;
            }

            return ret;
        }

        #region arguments popup
        private void ShowFunctionsArgsPopup(bool v)
        {
            _functionsArgPopupShouldBeVisible = v;
            this.UpdateFunctionsArgsPopupVisibility();
        }

        /// <summary>
        /// Created on first need and kept, anchored below the box.
        /// </summary>
        private void EnsureFunctionsArgsPopup()
        {
            if (this.functionArgsPopup == null)
            {
                this.functionArgsPopup = new FunctionArgsPopup()
                {
                    PlacementTarget = this,
                    Placement = PlacementMode.Bottom,
                    VerticalOffset = 0,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };
            }
        }
        #endregion

        #region functions popup
        private void EnsureFunctionsPopup()
        {
            if (this.functionsPopup == null)
            {
                this.functionsPopup = new FunctionsPopup()
                {
                    PlacementTarget = this,
                    Placement = PlacementMode.Bottom,
                    VerticalOffset = 0,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };
            }
        }

        private void EnsureEvalPopup()
        {
            if (this.evalPopup == null)
            {
                this.evalPopup = new ToolTip
                {
                    PlacementTarget = this,
                    Placement = PlacementMode.Bottom,
                    VerticalOffset = 0,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };
            }
        }

        /// <summary>
        /// Opens only when focused, unblocked and wanted, at the character where the partial name
        /// starts so the list lines up with it. An existing popup is closed whenever those
        /// conditions fail.
        /// </summary>
        private void UpdateFunctionsPopupVisibility()
        {
            bool show = false;

            if (_focused &&
                !_functionsPopupIsBlocked && _functionsPopupShouldBeVisible)
            {
                this.EnsureFunctionsPopup();
                show = true;
                Rect gp = this.GetRectFromCharacterIndex(this.SelectionStart - formulaChecker.NameOrFunctionPrefix.Length);
                functionsPopup.HorizontalOffset = gp.Left + 1;
                functionsPopup.HorizontalOffset = gp.Left;
                functionsPopup.VerticalOffset = 0;
            }

            if (functionsPopup != null)
            {
                functionsPopup.IsOpen = show;
            }
        }

        /// <summary>
        /// Placed relative to the middle character of the selection, 30 units above it.
        /// </summary>
        private void UpdateEvalPopupVisibility()
        {
            bool show = false;

            if (_focused && this._evalPopupShouldBeVisible)
            {
                this.EnsureEvalPopup();
                show = true;
                Rect gp = this.GetRectFromCharacterIndex(this.SelectionStart + this.SelectionLength / 2);
                gp.Y = -30;
                evalPopup.PlacementRectangle = gp;
                evalPopup.Placement = PlacementMode.Relative;
            }

            if (evalPopup != null)
            {
                evalPopup.IsOpen = show;
            }
        }

        /// <summary>
        /// Opening the name list closes the validation list, so only one list shows.
        /// </summary>
        private void ShowFunctionsPopup(bool v)
        {
            if (v)
            {
                ShowValidationValuesPopup(false);
            }

            _functionsPopupShouldBeVisible = v;
            this.UpdateFunctionsPopupVisibility();
        }
        #endregion

        /// <summary>
        /// Waits about a second in ten 100 ms steps on a worker task, checking cancellation at
        /// each, so fast selection changes cancel before the engine is called. The result is shown
        /// on the UI thread at idle priority after another cancellation check. An empty result
        /// shows nothing.
        /// </summary>
        private Task EvalAsync(String selectionText, CellAddress cellAddress, bool isWhole, CancellationToken token)
        {
            Task evalTask = new Task(() =>
            {
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(100);
                    token.ThrowIfCancellationRequested();
                }

                String txt = ExcelLibInterop.ExcelLib.EvaluateFormula(selectionText, cellAddress, isWhole);
                token.ThrowIfCancellationRequested();

                if (!String.IsNullOrEmpty(txt))
                {
                    Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                            {
                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }

                                // Long results are cut to 97 characters plus "...", so a
                                // 150-character result shows as 100 characters.
                                if (txt.Length > 100)
                                {
                                    txt = txt.Substring(0, 97) + "...";
                                }

                                evalPopup.Content = txt;
                                UpdateEvalPopupVisibility();
                            }));
                }
            }, token);

            evalTask.Start();
            return evalTask;
        }

        /// <summary>
        /// Each call closes the popup and cancels a running evaluation. A new one starts only when
        /// the popup is wanted and an edited cell is known; isWhole is true when the selection is
        /// the whole text.
        /// </summary>
        private void ShowEvalPopup(bool v)
        {
            _evalPopupShouldBeVisible = v;

            if (evalPopup != null)
            {
                evalPopup.IsOpen = false;
            }

            // A null task gives false here, so only an existing unfinished task is cancelled.
            if (!_evalTask?.IsCompleted ?? false)
            {
                _evalTaskCancellation.Cancel();
            }

            _evalTaskCancellation = null;
            _evalTask = null;

            this.EnsureEvalPopup();

            if (_evalPopupShouldBeVisible && ViewModels.ViewModelsFactory.FormulaBoxViewModel.EditedCell != null)
            {
                _evalTaskCancellation = new CancellationTokenSource();
                _evalTask = EvalAsync(this.Selection.Text, ViewModels.ViewModelsFactory.FormulaBoxViewModel.EditedCell, this.ControlText() == this.Selection.Text, _evalTaskCancellation.Token);
            }
        }

        /// <summary>
        /// The block flag overrides the wanted flag, and visibility is re-evaluated at once;
        /// BlockFunctionsPopup below does the same for the name list.
        /// </summary>
        protected void BlockFunctionsArgsPopup(bool block)
        {
            _functionsArgPopupIsBlocked = block;
            this.UpdateFunctionsArgsPopupVisibility();
        }

        private void UpdateFunctionsArgsPopupVisibility()
        {
            bool show = false;

            if (_focused && !_functionsArgPopupIsBlocked && _functionsArgPopupShouldBeVisible)
            {
                this.EnsureFunctionsArgsPopup();
                // The argument popup is placed at the start of the function being edited.
                Rect gp = this.GetRectFromCharacterIndex(formulaChecker.PositionOfCurrentEditingFunction);
                functionArgsPopup.HorizontalOffset = gp.Left + 1;
                functionArgsPopup.HorizontalOffset = gp.Left;
                functionArgsPopup.VerticalOffset = 0;
                show = true;
            }

            if (functionArgsPopup != null)
            {
                   functionArgsPopup.IsOpen = show;
                   functionArgsPopup.StaysOpen = true;
            }
        }

        protected void BlockFunctionsPopup(bool block)
        {
            _functionsPopupIsBlocked = block;
            this.UpdateFunctionsPopupVisibility();
        }
        /// <summary>
        /// Clears the filtered function list and falls back to the current text when none is given.
        /// It then enters reference mode at selection_start and refreshes references and colouring.
        /// </summary>
        protected void EnterSelectRefMode(int selection_start, String txt = null)
        {
            ViewModels.ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames = null;

            if (string.IsNullOrEmpty(txt))
            {
                txt = ControlText();
            }

            EnterSelectRefMode(txt, FormulaBoxBase._initialSheet, selection_start, false, false, false, true);
            ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            DoRecolor(_focused);
        }

        /// <summary>
        /// Leaves the engine's reference mode, restores the default key bindings and refreshes
        /// references. It raises BrowseForArgFinished, which clears _inBrowse for this box.
        /// </summary>
        protected void QuitSelectRefMode()
        {
            ExcelLibInterop.ExcelLib.QuitSelectRefMode();
            this.DeActivateSelectReferenceBindings();
            ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
            GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// BrowseForArgStarted is raised whatever the engine returns.
        /// </summary>
        protected bool EnterSelectRefMode(String text, String initial_sheet_name, int char_index, bool makeRefVisible, bool absolute, bool is3d, bool resolveNames)
        {
            bool ret = ExcelLibInterop.ExcelLib.EnterSelectRefMode(text, initial_sheet_name, char_index, makeRefVisible, absolute, is3d, resolveNames);
            GlobalControlEvents.OnBrowseForArgStarted(this, EventArgs.Empty);

            return ret;
        }

        /// <summary>
        /// An existing reference changed on the sheet. The text at args.pos/length is replaced by
        /// the new reference text, or by one built from the selected range when none is given, and
        /// the caret goes after it. Undo recording is off for the rewrite, and _inReferenceChange
        /// keeps selection handlers from quitting reference mode.
        /// </summary>
        private void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            FormulaBoxUndoManager.EnableUndo(false);

            _inReferenceChange = true;
            String txt = this.ControlText();
            String newRefRange = args.newRefRange;

            if (String.IsNullOrEmpty(args.newRefRange))
            {
                newRefRange = RangeNameOrAddress(new ExcelRange(args.sel), args.SheetName);
            }

            this.Select(args.pos, args.length);
            this.BeginChange();

            try
            {
                this.Selection.Text = newRefRange;
                this.Select(args.pos + newRefRange.Length, 0);
                ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                DoRecolor(_focused);
                this.EndChange();
            }
            catch (Exception e)
            {
                ChangeBlockLog.Exception(e, "OnReferenceChanged");
                throw;
            }

            _inReferenceChange = false;
            // The reference-selection key bindings are reinstalled after the rewrite.
            ActivateSelectReferenceBindings();
        }

        /// <summary>
        /// A range was picked on the sheet. The target is args.Pos/Length when given and the box
        /// has no selection, otherwise the remembered caret and the box selection. The new text is
        /// built locally for the engine, and the editor is changed later on the dispatcher;
        /// _inReferenceReplace stays set until that change is done.
        /// </summary>
        private void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            _inReferenceReplace = true;
            String txt = ControlText();
            int sl = this.Selection.Text.Length;

            int selectionStart = args.Pos > -1 && sl == 0 ? args.Pos : _selStart;
            int newSelStart = selectionStart;
            int selectionLength = args.Length > -1 && sl == 0 ? args.Length : sl;

            String newText = RangeNameOrAddress(new ExcelRange(args.sel), args.SheetName);
            int newTextLength = newText.Length;

            // Replace mode removes the target and inserts the reference, with '=' in front when it
            // starts the text. Example: "=SUM(" with caret 5 and A1 picked gives "=SUM(A1" and
            // caret 7.
            if (!args.Add || selectionLength == 0)
            {
                // Clamps the length to the text left after the start.
                selectionLength = Math.Min(selectionLength, txt.Length - selectionStart);

                if (selectionLength >= 0)
                {
                    txt = txt.Remove(selectionStart, selectionLength);
                }

                if (txt.Length == 0)
                {
                    newText = '=' + newText;
                    txt += newText;
                    newSelStart = newText.Length;
                }
                else
                {
                    if (selectionStart == 0)
                    {
                        newText = '=' + newText;
                        ++newTextLength;
                    }

                    txt = txt.Insert(selectionStart, newText);
                    newSelStart += newText.Length;
                    newTextLength = 0;
                }
            }
            else
            {
                // Add mode appends after the target, joined by the culture's list separator.
                // Example: "=SUM(A1" with A1 selected (5, 2) and B2 picked inserts ",B2" at 7 and
                // leaves the caret at 10 when the separator is a comma.
                newSelStart += selectionLength;

                if (newSelStart == 0)
                {
                    newText = '=' + newText;
                    txt += newText;
                }
                else
                {
                    newText = CultureInfo.CurrentCulture.TextInfo.ListSeparator + newText;
                }

                txt = txt.Insert(newSelStart, newText);
                selectionStart = newSelStart;
                selectionLength = 0;
                newSelStart += newText.Length;
                newTextLength = 0;
            }

            EnterSelectRefMode(txt, FormulaBoxBase._initialSheet, newSelStart, false, false, false, true);

            // Runs at Send priority: select the target, replace it with newText, refresh
            // references and colours, then put the caret at newSelStart.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
                    {
                        this.Select(selectionStart, selectionLength);

                        this.BeginChange();

                        try
                        {
                            this.Selection.Text = newText;
                            ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                            DoRecolor(_focused);
                            this.Select(newSelStart, 0);
                            this.EndChange();
                        }
                        catch (Exception e)
                        {
                            ChangeBlockLog.Exception(e, "OnReferencePicked");
                            throw;
                        }

                        _inReferenceReplace = false;
                    }));
        }

        /// <summary>
        /// Like OnReferenceChanged, but a selection in the box takes precedence over
        /// args.pos/length. Undo recording is on, so the replacement can be undone.
        /// </summary>
        private void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            _inReferenceReplace = true;
            String txt = this.ControlText();
            String newRefRange = args.newRefRange;

            if (newRefRange == String.Empty)
            {
                newRefRange = RangeNameOrAddress(new ExcelRange(args.sel), args.SheetName);
            }

            bool sel = this.Selection.Text.Length > 0;
            int len = sel ? this.Selection.Text.Length : args.length;
            int pos = sel ? this.SelectionStart : args.pos;

            FormulaBoxUndoManager.EnableUndo(true);
            this.Select(pos, len);
            this.BeginChange();

            try
            {
                this.Selection.Text = newRefRange;
                ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                DoRecolor(_focused);
                this.Select(pos + newRefRange.Length, 0);
                this.EndChange();
            }
            catch (Exception e)
            {
                ChangeBlockLog.Exception(e, "OnReferenceReplaced");
                throw;
            }

            _inReferenceReplace = false;
            this.ActivateSelectReferenceBindings();
        }

        private void GlobalControlEvents_BrowseForArgStarted(object sender, EventArgs e)
        {
            // Removing before adding keeps a single ActiveSheetChanged subscription; only the box
            // that started browsing sets _inBrowse.
            GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
            GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
            
            if (sender == this)
            {
                _inBrowse = true;
            }
        }

        private void GlobalControlEvents_BrowseForArgFinished(object sender, EventArgs e)
        {
            if (sender == this)
            {
                _inBrowse = false;
            }
        }

        /// <summary>
        /// Only an unhandled request in a focused box is processed, and it is marked handled so
        /// other boxes skip it. From the name popup it goes through SelectedFunction. Otherwise
        /// "NAME(" replaces the selection, with '=' in front when the box is empty, e.g. "=SUM(" in
        /// an empty box. Other boxes' function lists are closed and focus returns here.
        /// </summary>
        internal void GlobalControlEvents_RequestInsertFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            if (!args.Handled && _focused)
            {
                if (args.SentByPopup)
                {
                    this.SelectedFunction = args.Name;
                }
                else
                {
                    string txt = string.Empty;

                    if (string.IsNullOrEmpty(this.ControlText()) || !_focused)
                    {
                        txt = "=";
                    }

                    txt += args.Name;
                    txt += "(";

                    if (_focused)
                    {
                        this.SelectedText = txt;
                        // After the assignment the selection spans the inserted text, so adding
                        // its length moves the caret past it.
                        this.Select(this.SelectionStart + this.SelectedText.Length, 0);
                    }
                    else
                    {
                        this.SetControlText(txt, false);
                        this.Select(txt.Length, 0);
                    }
                }

                GlobalControlEvents.OnCloseFunctions(this, EventArgs.Empty);

                Keyboard.Focus(this);
                this.Focus();
                args.Handled = true;
            }
        }

        /// <summary>
        /// args.Name is the whole new text; the caret goes one character before its end, e.g.
        /// inside a trailing pair of parentheses.
        /// </summary>
        internal void GlobalControlEvents_RequestInsertAutoSumFunction(object sender, RequestInsertFunctionEventArgs args)
        {
            if (!args.Handled && _focused)
            {
                if (args.SentByPopup)
                {
                    this.SelectedFunction = args.Name;
                }
                else
                {
                    if (_focused)
                    {
                        this.SetControlText(args.Name, false);
                        this.Select(args.Name.Length - 1, 0);
                    }
                }

                Keyboard.Focus(this);
                this.Focus();
                args.Handled = true;
            }
        }

        private void CanCycleFormulaRelAbsValues(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModels.ViewModelsFactory.DocumentViewModel.IsViewerModeDisabled;
        }

        /// <summary>
        /// The engine returns the new text and the start and end of the cycled span; an empty text
        /// means nothing was cycled. The span is selected after the text and reference mode are
        /// updated.
        /// </summary>
        private void DoCycleFormulaRelAbsValues(object sender, ExecutedRoutedEventArgs e)
        {
            Tuple<string, int, int> cycleResult = ExcelLibInterop.ExcelLib.CycleActiveFormulaAbsRelValues(this.SelectedText, this.SelectionStart);

            if (cycleResult.Item1 != string.Empty)
            {
                this.SetControlText(cycleResult.Item1, true);
                this.EnterSelectRefMode(cycleResult.Item1, FormulaBoxBase._initialSheet, cycleResult.Item1.Length, false, false, false, true);
                this.Select(cycleResult.Item2, cycleResult.Item3 - cycleResult.Item2);
            }
        }

        private void CanEvaluateFormula(object sender, CanExecuteRoutedEventArgs eventArgs)
        {
            eventArgs.CanExecute = ViewModels.ViewModelsFactory.DocumentViewModel.IsViewerModeDisabled;
        }

        /// <summary>
        /// Replaces the selected part of a formula with its evaluated value and selects the result.
        /// isWhole is true when the whole text is selected, and an empty result changes nothing.
        /// </summary>
        private void DoEvaluateFormula(object sender, ExecutedRoutedEventArgs eventArgs)
        {
            if (!this.IsEditingFormula) return;

            CellAddress ca = ViewModels.ViewModelsFactory.FormulaBoxViewModel.EditedCell;

            string res = ExcelLibInterop.ExcelLib.EvaluateFormula(this.SelectedText, ca, this.ControlText() == this.Selection.Text);

            if (res != String.Empty)
            {
                this.BeginChange();
            
                try
                {
                    this.Selection.Text = res;
                    ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                    DoRecolor(_focused);
                    this.Select(this.SelectionStart, res.Length);
                    this.EndChange();
                }
                catch (Exception e)
                {
                    ChangeBlockLog.Exception(e, "DoEvaluateFormula");
                    throw;
                }
            }
        }
    }
}
