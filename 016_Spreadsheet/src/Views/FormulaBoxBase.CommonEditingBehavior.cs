/*
 * Shared base of the formula box's two editing behaviors. It keeps a SelectionTracker snapshot of
 * the editor text, split at the selection, and answers plain text and selection offsets from that
 * snapshot. Activate(text) seeds the snapshot and then calls the subclass's parameterless
 * Activate, and selection changes refresh it. ApplyUpdate turns an old/new snapshot pair,
 * published by another formula box, into the few document edits that turn one into the other. IME
 * composition start and finish bracket a session that is published as one update.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.Utils;
using Spreadsheet.EventSources;
using QuareFen;

using ViewModels=Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase
    {
        public abstract class CommonEditingBehavior : FormulaBoxEditingBehavior
        {
            /// <summary>
            /// Text before, inside and after the selection as of the last text change, selection
            /// change or applied update. It is null before Activate(text) and after Deactivate or
            /// Reset, when PlainText is empty and both offsets are 0.
            /// </summary>
            protected SelectionTracker _selTrack;
            /// <summary>
            /// Snapshot taken when an IME composition starts; OnTextCompositionFinished uses it as
            /// the old state and clears it.
            /// </summary>
            protected SelectionTracker _textCompositionTrack;

            /// <summary>
            /// Carries the previous behavior's snapshot over when the box switches between formula
            /// and rich-text editing, so text and offsets survive the switch. A null or unrelated
            /// predecessor leaves it null, and the composition snapshot is not carried.
            /// </summary>
            public CommonEditingBehavior(FormulaBoxEditingBehavior other)
            { 
                CommonEditingBehavior other_behavior = other as CommonEditingBehavior;
                
                if (other_behavior != null)
                {
                    _selTrack = other_behavior._selTrack;
                }
            }

            /// <summary>
            /// The whole text becomes TextBefore, which puts the caret at the end: for "=A1",
            /// SelectionStart is 3 and SelectionLength is 0.
            /// </summary>
            public override void Activate(string text)
            {
                _selTrack = new SelectionTracker(text);
                this.Activate();
            }

            public override void Deactivate()
            {
                _selTrack = null;
            }

            public override String PlainText()
            {
                // Reflects the snapshot rather than the live document, so it only changes when a
                // handler refreshes the snapshot.
                return (_selTrack == null) ? String.Empty : _selTrack.Text();
            }

            public override void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e)
            {
                SelectionTracker new_sel_track = new SelectionTracker(sender);
                
                // SelectionTracker does not override Equals, so this compares references and a
                // freshly built tracker is unequal; in effect each selection change replaces the
                // snapshot and drops the pending font.
                if (_selTrack == null || !_selTrack.Equals(new_sel_track))
                {
                    _selTrack = new_sel_track;
                    FontForText = null;
                }
            }

            public override void Reset()
            {
                _selTrack = null;
            }

            public override int SelectionStart()
            {
                return (_selTrack?.TextBefore?.Length ?? 0);
            }

            public override int SelectionLength()
            {
                return (_selTrack?.TextInside?.Length ?? 0);
            }

            public override void UpdateOnUndoRedo()
            {
            }

            /// <summary>
            /// Brings this editor's document from oldState to newState inside one change block,
            /// assuming it currently matches oldState. The steps are: replace the old selected
            /// text, trim a shorter tail, then insert or delete at the end of the old TextBefore.
            /// The first two touch only text at or after TextBefore, so the last step's offsets
            /// stay valid. Example: old "ab|cd" to new "abX|cd" skips the first two steps and
            /// inserts "X" at offset 2.
            /// </summary>
            protected void ApplyUpdate(SelectionTracker oldState, SelectionTracker newState)
            {
                Editor.BeginChange();

                try
                {
                    // With no old state there is nothing to diff, so the first block's content is
                    // replaced by the full new text.
                    if (oldState == null)
                    {
                        new TextRange(Editor.Document.Blocks.FirstBlock.ContentStart,
                            Editor.Document.Blocks.FirstBlock.ContentEnd).Text =
                            newState.TextBefore + newState.TextInside + newState.TextAfter;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(oldState.TextInside) ||
                            !String.IsNullOrEmpty(newState.TextInside))
                        {
                            int start = oldState.TextBefore.Length;
                            TextRange tr = Editor.MapStringPosToTextRange(start, oldState.TextInside.Length);
                            tr.Text = newState.TextInside;
                        }

                        // Only a shorter TextAfter is acted on. The surplus is removed just past
                        // the replaced selection: old tail "cdef" to new "ef" removes 2 characters
                        // at oldBefore + newInside.
                        if (oldState.TextAfter != newState.TextAfter &&
                            oldState.TextAfter.Length > newState.TextAfter.Length)
                        {
                            TextRange tr = Editor.MapStringPosToTextRange(
                                oldState.TextBefore.Length +
                                newState.TextInside.Length,
                                oldState.TextAfter.Length - newState.TextAfter.Length);

                            tr.Text = String.Empty;
                        }

                        if (oldState.TextBefore != newState.TextBefore)
                        {
                            // Growth before the caret is inserted at the old caret offset. A
                            // shrink is a deletion before the caret: "abc" to "ab" removes one
                            // character at offset 2.
                            if (oldState.TextBefore.Length < newState.TextBefore.Length)
                            {
                                TextRange tr = Editor.MapStringPosToTextRange(oldState.TextBefore.Length, 0);
                                TextPointer insertPos = tr.End.GetInsertionPosition(tr.End.LogicalDirection);

                                 // Without a pending font, the text joins the existing run and
                                 // inherits its formatting. With one, it gets its own run in that
                                 // font, and the font is consumed.
                                 if (FontForText == null)
                                 {
                                     insertPos.InsertTextInRun(newState.TextBefore.Substring(oldState.TextBefore.Length));
                                 }
                                 else
                                 {
                                     Font f = FontForText;
                                     Run new_run  = new Run(newState.TextBefore.Substring(oldState.TextBefore.Length), insertPos);
                                     Editor.ApplyFontToTextRange(new TextRange(new_run.ContentStart, new_run.ContentEnd), f);
                                     FontForText = null;
                                 }
                            }
                            else
                            {
                                TextRange removeRange = Editor.MapStringPosToTextRange(newState.TextBefore.Length, oldState.TextBefore.Length - newState.TextBefore.Length);
                                removeRange.Text = String.Empty;
                            }
                        }
                    }

                    Editor.DoEndChange();
                }
                catch (Exception e)
                {
                    ChangeBlockLog.Exception(e, "ApplyUpdate");
                    throw;
                }

                // The snapshot now matches newState, so the next change handler diffs against the
                // replayed text.
                _selTrack = new SelectionTracker(newState);
                Editor.IsModified = Editor.IsEditing;
            }

            public override void OnFormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e)
            {
                // Updates raised by this editor are skipped, so a box does not replay its own
                // edits.
                if (sender != Editor)
                {
                    Editor.IsModified = Editor.IsEditing;

                    // Immediate updates are applied at once. Others are queued at DataBind
                    // priority with the captured states, running after the current handler
                    // returns.
                    if (e.Immediate)
                    {
                        ApplyUpdate(e.oldState, e.newState);
                    }
                    else
                    {
                        Editor.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                                {
                                    ApplyUpdate(e.oldState, e.newState);
                                }));
                    }
                }
            }

            /// <summary>
            /// Picks the flow direction from the current input language when the text is empty,
            /// otherwise from whether the text starts with right-to-left characters. Editor,
            /// document and position are touched only when the direction changes.
            /// </summary>
            protected void UpdateRTL(String editorText)
            {
                FlowDirection newFD = Editor.FlowDirection;

                if (String.IsNullOrEmpty(editorText))
                {
                    newFD = System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                }
                else
                {
                    newFD = ExcelUtils.startsWithRTL(editorText) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                }

                if (newFD != Editor.FlowDirection)
                {
                    Editor.FlowDirection = newFD;
                    Editor.Document.FlowDirection = newFD;
                    Editor.UpdatePosition();
                }
            }

            public override void OnTextCompositionFinished()
            {
                // Publishes one non-immediate update spanning the composition. Without a start
                // snapshot the old state is null, and receivers replace their whole text.
                SelectionTracker new_sel_track = new SelectionTracker(Editor);
                SelectionTracker old_track = _textCompositionTrack;
                _textCompositionTrack = null;
                GlobalControlEvents.OnFormulaBoxEditorUpdate(Editor, new FormulaBoxEditorUpdateEventArgs() { oldState = old_track, newState = new_sel_track, Immediate = false });
            }

            public override void OnTextCompositionStarted()
            {
                _textCompositionTrack = new SelectionTracker(Editor);
            }
        }
    }
}
