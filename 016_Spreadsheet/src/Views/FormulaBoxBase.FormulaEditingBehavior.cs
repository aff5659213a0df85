/*
 * Editing behavior used while the box holds a formula. It keeps the engine's reference-selection
 * mode in step with the text and caret. From a parse of the text up to the caret, it opens the
 * function-name, function-argument and evaluation popups. Each text change runs
 * UpdateFormulaEditing, then UpdateRTL, then publishes an immediate update, and last may switch
 * back to rich text through IsEditingFormula. The editor's _inReferenceChange and
 * _inReferenceReplace flags hold reference mode while the editor rewrites a reference itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ExcelLibInterop;
using QuareFen;
using Spreadsheet.Utils;
using Spreadsheet.EventSources;
using Spreadsheet.Views.FormulaBoxImpl;

using ViewModels=Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase
    {
        public class FormulaEditingBehavior : CommonEditingBehavior
        {
            /// <summary>
            /// Re-entrancy guard: recolouring and reference-mode changes made inside OnTextChanged
            /// raise TextChanged again, and those nested calls return at once.
            /// </summary>
            private bool _inTextChange = false;
            
            public FormulaEditingBehavior(FormulaBoxEditingBehavior other) : base(other)
            {  
            }

            /// <summary>
            /// Focused boxes only: enters reference mode with the caret at the end of the snapshot
            /// text that Activate(text) has just set.
            /// </summary>
            public override void Activate ()
            {
                if (Editor._focused)
                {
                    string txt = _selTrack.Text();
                    Editor.EnterSelectRefMode(txt.Length, txt);
                }
            }

            public override void Deactivate()
            {
                base.Deactivate();
                Editor.QuitSelectRefMode();
            }

            /// <summary>
            /// For a focused box, each selection change syncs the engine's caret position or leaves
            /// reference mode. It then parses the text up to the caret and opens or closes the
            /// name, argument and evaluation popups from the parse. An unfocused box only hides its
            /// selection handles.
            /// </summary>
            public override void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e)
            {
                base.OnSelectionChanged(sender, e);

                if (Editor._focused)
                {
                    // During a reference rewrite the caret moves as a side effect, so the engine
                    // position is not updated and reference mode is not quit.
                    if (Editor.IsEditingFormula && !Editor._inReferenceChange && !Editor._inReferenceReplace)
                    {
                        ExcelLib.SetSelectedRefPos(Editor.SelectionStart);
                        ViewModels.ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                    }
                    else
                    {
                        if (!Editor._inReferenceChange && !Editor._inReferenceReplace)
                        {
                            Editor.QuitSelectRefMode();
                        }
                    }

                    // The parse runs to the end of the reference under the caret, so a partly
                    // typed reference is read whole.
                    string fs = Editor.TextFromStartToSelection(true);

                    Editor.formulaChecker.SetFormulaString(fs, fs.Length);

                    bool popup_open;

                    // A non-empty prefix means the caret follows a partly typed name. The list
                    // opens only when its filtered view is not empty, and its current item is
                    // reset to the first both before and after showing.
                    if (!String.IsNullOrEmpty(Editor.formulaChecker.NameOrFunctionPrefix))
                    {
                        Editor.SetValue(FormulaBoxBase.FormulaPrefixProperty, Editor.formulaChecker.NameOrFunctionPrefix);
                        popup_open = Editor.functionsPopup?.IsOpen ?? false;

                        if (!popup_open)
                        {
                            ViewModels.ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToFirst();

                            if (Editor.functionsPopup != null)
                            {
                                Editor.functionsPopup.HorizontalOffset = 0;
                                Editor.functionsPopup.VerticalOffset = 0;
                            }

                            Editor.ShowFunctionsPopup(!ViewModels.ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.IsEmpty);

                            ViewModels.ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.MoveCurrentToFirst();

                            if (Editor.functionsPopup != null)
                            {
                                Editor.functionsPopup.StaysOpen = true;
                            }
                        }
                        else if (ViewModels.ViewModelsFactory.FormulaBoxViewModel.FilteredFunctionNames.View.IsEmpty)
                        {
                            // hide the functions pop-up
                            Editor.ShowFunctionsPopup(false);
                        }
                    }
                    else
                    {
                        Editor.ShowFunctionsPopup(false);
                    }

                    // A non-empty current function means the caret is inside an argument list. The
                    // argument popup replaces the name popup, and its description is refreshed on
                    // each selection change.
                    if (!String.IsNullOrEmpty(Editor.formulaChecker.CurrentEditingFunction))
                    {
                        popup_open = Editor.functionArgsPopup?.IsOpen ?? false;

                        if (!popup_open)
                        {
                            Editor.ShowFunctionsPopup(false);
                            Editor.ShowFunctionsArgsPopup(true);                            
                        }

                        if (Editor.functionArgsPopup != null)
                        {
                            Editor.functionArgsPopup.FunctionsDescriptor = ExcelLibInterop.ExcelLib.GetFunctionDescription(Editor.formulaChecker.CurrentEditingFunction);
                        }
                    }
                    else
                    {
                        Editor.ShowFunctionsArgsPopup(false);
                    }

                    // Evaluation is offered only for a non-empty selection; CleanState then resets
                    // the checker for the next parse.
                    Editor.ShowEvalPopup(SelectionLength() > 0);

                    Editor.formulaChecker.CleanState();
                }

                if (!Editor._focused)
                {
                    Editor.SelectionHandlesVisible = false;
                }

                Editor.UpdateSelectionPositions();
                // Remembered caret offset; OnReferencePicked inserts there when the box has no
                // selection.
                Editor._selStart = Editor.SelectionStart;
            }

            public override void OnTextChanged(FormulaBoxBase sender, System.Windows.Controls.TextChangedEventArgs e)
            {
                // Skipped during IME composition, nested calls, and while the editor rewrites its
                // own text.
                if (Editor._imeBlockUpdates || _inTextChange || Editor._lockpUdateTextProperty)
                {
                    return;
                }

                Editor.ShowValidationValuesPopup(false);
                _inTextChange = true;

                Editor.BeginChange();

                String txt;

                try
                {
                    // The old snapshot is copied before being replaced, so the published update
                    // carries both states.
                    SelectionTracker old_track = _selTrack == null ? null : new SelectionTracker(_selTrack);
                    _selTrack = new SelectionTracker(Editor);
                    txt = _selTrack.Text();
                    
                    bool wasFormula = Editor.IsEditingFormula;
                    UpdateFormulaEditing(txt, wasFormula, Editor.IsFuncPrefix(txt));
                    UpdateRTL(txt);

                    if (Editor._focused)
                    {
                        // Only a focused box publishes, so boxes replaying the update are
                        // unfocused and do not republish it.
                        GlobalControlEvents.OnFormulaBoxEditorUpdate(Editor, new FormulaBoxEditorUpdateEventArgs() { oldState = old_track, newState = _selTrack, Immediate = true });
                    }

                    Editor.DoEndChange();
                }
                catch (Exception e2)
                {
                    ChangeBlockLog.Exception(e2, "OnTextChanged");
                    _inTextChange = false;
                    Editor.DoEndChange();
                    throw;
                }

                _inTextChange = false;                

                // Set after the guard is released. If the text no longer starts with a formula
                // prefix, the setter swaps in the rich-text behavior.
                Editor.IsEditingFormula = Editor.IsFuncPrefix(txt);
            }

            /// <summary>
            /// After undo or redo, the restored text goes back to the engine. Recolouring runs with
            /// undo recording off, so it is not an undo step.
            /// </summary>
            public override void UpdateOnUndoRedo()
            {
                if (Editor._focused)
                {
                    Editor.EnterSelectRefMode(Editor.ControlText(),
                        FormulaBoxBase._initialSheet,
                        Editor.SelectionStart,
                        false, false, false, true);
                }

                FormulaBoxUndoManager.EnableUndo(false);
                Editor.DoRecolor(Editor._focused);
                FormulaBoxUndoManager.EnableUndo(true);
            }

            /// <summary>
            /// Acts only for a focused box with no reference rewrite in progress. A lone prefix
            /// character such as "=" enters reference mode at the caret. Longer formulas pass the
            /// whole text to the engine and are recoloured. Leaving formula text quits reference
            /// mode and, unless the text lock is held, recolours.
            /// </summary>
            private void UpdateFormulaEditing(String editorText, bool oldIsFormula, bool newIsFormula)
            {
                if (Editor._focused && !Editor._inReferenceReplace && !Editor._inReferenceChange)
                {
                    if (newIsFormula)
                    {
                        if (!Editor._lockpUdateTextProperty)
                        {
                            if (editorText.Length == 1)
                            {
                                Editor.EnterSelectRefMode(Editor.SelectionStart);
                            }
                            else
                            {
                                Editor.EnterSelectRefMode(editorText, FormulaBoxBase._initialSheet, Editor.SelectionStart, false, false, false, true);
                                Editor.DoRecolor(true);
                            }
                        }
                    }
                    else
                    {
                        if (!Editor._inReferenceChange && !Editor._inReferenceReplace)
                        {
                            Editor.QuitSelectRefMode();

                            if (!Editor._lockpUdateTextProperty)
                            {
                                Editor.DoRecolor(true);
                            }
                        }
                    }
                }
            }

            public override void UpdateOnEndEditing()
            {
                Editor.ClearColors();
            }

            public override void Select(int start, int length)
            {
                // A position that cannot be mapped leaves the selection unchanged.
                TextRange tr = Editor.MapStringPosToTextRange(start, length);

                if (tr != null)
                {
                    Editor.Selection.Select(tr.Start, tr.End);
                }                
            }
        }
    }
}
