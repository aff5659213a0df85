/*
 * Editing behavior for non-formula cell text. It leaves reference mode on activation and publishes
 * each text change to other formula boxes. It applies a pending font to newly typed characters and
 * drives autocomplete and the validation-value list.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Spreadsheet.EventSources;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase
    {
        private class RichTextEditingBehavior : CommonEditingBehavior
        {
            public RichTextEditingBehavior(FormulaBoxEditingBehavior other) : base(other)
            {  
            }

            public override void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e)
            {
                base.OnSelectionChanged(sender, e);

                if (sender._focused)
                {
                    // A focused box reports its selection as string offsets for other listeners.
                    GlobalControlEvents.OnFormulaBoxSelectionChanged(this, new FormulaBoxSelectionChangedEventArgs(_selTrack.TextBefore.Length, _selTrack.TextInside.Length));
                }
            }

            public override void OnTextChanged(FormulaBoxBase sender, System.Windows.Controls.TextChangedEventArgs e)
            {
                // Skipped during IME composition; the composition is published as one update when
                // it finishes.
                if (Editor._imeBlockUpdates)
                {
                    return;
                }

                SelectionTracker old_track = _selTrack == null ? null : new SelectionTracker(_selTrack);
                _selTrack = new SelectionTracker(Editor);
                String txt = _selTrack.Text();
                // A leading formula character switches the box to the formula behavior through the
                // setter, while this call finishes on the old instance.
                Editor.IsEditingFormula = Editor.IsFuncPrefix(txt);
                UpdateRTL(txt);

                if (!Editor._focused)
                {
                    return;
                }

                // The pending font covers exactly the characters added before the caret when
                // nothing was selected: a caret moving from 3 to 5 styles 2 characters at offset
                // 3.
                if (FontForText != null && old_track != null && string.IsNullOrEmpty(old_track.TextInside) && old_track.TextBefore.Length < _selTrack.TextBefore.Length)
                {
                    TextRange tr = Editor.MapStringPosToTextRange(old_track.TextBefore.Length, _selTrack.TextBefore.Length - old_track.TextBefore.Length);
                    ExcelLibInterop.Font f = FontForText;
                    FontForText = null;
                    Editor.ApplyFontToTextRange(tr, f);
                }

                GlobalControlEvents.OnFormulaBoxEditorUpdate(Editor, new FormulaBoxEditorUpdateEventArgs() { oldState = old_track, newState = _selTrack, Immediate = ImmediateUpdate});

                // Autocomplete runs only when text grew before the caret, so deletions do not
                // bring a suggestion back.
                if (old_track != null && _selTrack.TextBefore.Length > old_track.TextBefore.Length)
                {
                    Editor.AutoComplete(txt);
                }

                Editor.UpdateValidationValuesPopup(Editor.ValidationValuesFilterText());
            }

            public override void Activate()
            {
                Editor.QuitSelectRefMode();
            }

            public override void Deactivate()
            {
            }

            public override void UpdateOnEndEditing()
            {
            }

            public override void Select(int start, int length)
            {
                TextRange tr = Editor.MapStringPosToTextRange(start, length);

                if (tr != null)
                {
                    Editor.Selection.Select(tr.Start, tr.End);
                }                
            }
        }
    }
}
