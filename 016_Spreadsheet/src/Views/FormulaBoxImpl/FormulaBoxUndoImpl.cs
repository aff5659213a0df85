using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Spreadsheet.Views.FormulaBoxImpl
{
    /// <summary>
    /// Maintains undo/redo state for a FormulaBoxBase.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Operation:
    /// - Attach hooks into TextChanged et al.
    /// - When the FB content changes (e.g. from typing), StoreUndo computes and stores the differences
    ///   between the current FB contents and the stored string.
    /// - When an undo action is performed, the previously stored string replaces the FB contents.
    /// - Redo is implemented as a reverse StoreUndo.
    /// - A text change resets the redo buffer to empty.
    /// - Undo-ing to the first item sets both buffers to empty.
    /// - Selection is preserved as an integer pair in both undo and redo mode.
    /// - When the FB is initially set programatically, call ResetUndo to clear all contents.
    /// - When the undo state is disabled, no TextChanged events are recorded so if undo functionality is re-enabled,
    ///   the contents of the FB must be set programatically to re-base the undo functionality and eliminate
    ///   spurious results.
    /// <para>
    /// Note the string content are XAML strings (or blank as an alternative), rather than plain text.
    /// We use XAML because it preserves all the format information of the content of the FB, rather than
    /// just the content itself.
    /// </remarks>
    internal class FormulaBoxUndoImpl
    {
        // Records a single undo/redo operation.
        private class UndoInfo
        {
            public int SelectionStart { get; set; }
            public int SelectionEnd { get; set; }
            public int Pos { get; set; }
            public string OldText { get; set; }
            public string NewText { get; set; }
        }
        private readonly List<UndoInfo> _undoStack = new List<UndoInfo>();
        private readonly List<UndoInfo> _redoStack = new List<UndoInfo>();
        private string _xamlString = string.Empty;
        private int _currentSelectionStart;
        private int _currentSelectionEnd;
        private bool _isEnabled = true;
        private bool _inUndo;

        /// <summary>
        /// Tests whether undo facility is currently active.
        /// </summary>
        /// <returns>A value indicating whether Undo and Redo are enabled.</returns>
        public bool IsEnabled => _isEnabled;

        /// <summary>
        /// Tests whether undo can be executed.
        /// </summary>
        /// <returns>A value indicating whether there are entries in the Undo buffer.</returns>
        public bool CanUndo => _undoStack.Count > 0;

        /// <summary>
        /// Tests whether redo can be executed.
        /// </summary>
        /// <returns>A value indicating whether there are entries in the Redo buffer.</returns>
        public bool CanRedo => _redoStack.Count > 0;

        /// <summary>
        /// Resets the contents of the Undo buffers and clears the stored string content.
        /// </summary>
        /// <remarks>
        /// This should be called after the FB contents are changed programatically.
        /// </remarks>
        /// <param name="fb">The FormulaBox whose undo state is to be reset.</param>
        public void Reset(FormulaBoxBase fb)
        {
            _undoStack.Clear();
            _redoStack.Clear();
            _xamlString = string.Empty;
            UpdateSelection(fb);
        }

        /// <summary>
        /// Enables or disables the undo/redo facility.
        /// </summary>
        /// <remarks>
        /// The TextChanged events are ignored when the feature is disabled.
        /// </remarks>
        /// <param name="fb">The FormulaBox whose undo state is to be manipulated.</param>
        /// <param name="isEnabled">Whether to enable undo/redo or disable it.</param>
        public bool Enable(FormulaBoxBase fb, bool isEnabled)
        {
            // Returns the previous state so a caller can restore it. When enabling, the selection
            // is refreshed, but the stored XAML is not rebased.
            var ret = _isEnabled;
            _isEnabled = isEnabled;
            if (_isEnabled)
                UpdateSelection(fb);
            return ret;
        }

        public void Attach(FormulaBoxBase fb)
        {
            fb.TextChanged += OnFormulaBoxTextChanged;
            fb.SelectionChanged += OnFormulaBoxSelectionChanged;
        }

        public void Detach(FormulaBoxBase fb)
        {
            fb.TextChanged -= OnFormulaBoxTextChanged;
            fb.SelectionChanged -= OnFormulaBoxSelectionChanged;
        }

        // Stores an undo item computed from the difference between the current 
        // string and the FormulaBox. Called after a text change.
        private void StoreUndo(FormulaBoxBase fb)
        {
            // The whole document is kept as XAML, so the diff preserves formatting as well as
            // characters.
            string newString = DocToString(fb.Document);
            _undoStack.Add(MakeUndo(_xamlString, newString));
            _xamlString = newString;
            // Any new edit discards the redo history.
            _redoStack.Clear();
            UpdateSelection(fb);
        }

        public void BeginUndoSession(FormulaBoxBase fb)
        {
            // Rebases the diff on the current content; later edits are measured against it, and
            // both stacks are cleared.
            _xamlString = DocToString(fb.Document);
            if (!fb.IsFocused)
            {
                // -1 marks that no selection applies; ApplySelection then puts the caret at the
                // end.
                _currentSelectionStart = -1;
                _currentSelectionEnd = -1;
            }

            _redoStack.Clear();
            _undoStack.Clear();
        }

        public void Undo(FormulaBoxBase fb)
        {
            if (_undoStack.Count == 0) return;
            try
            {
                // A blank sentinel is placed at the bottom of the redo stack on the first undo.
                // Redo reads the entry below the one it pops for the selection to restore, so this
                // sentinel supplies that entry for the last real redo.
                if (_redoStack.Count == 0)
                    _redoStack.Add(MakeUndo(string.Empty, string.Empty));

                var u = _undoStack[_undoStack.Count - 1];
                _undoStack.RemoveAt(_undoStack.Count - 1);
                _redoStack.Add(u);

                // computes a new string from the undo information.
                _xamlString = _xamlString.Remove(u.Pos, u.NewText.Length);
                _xamlString = _xamlString.Insert(u.Pos, u.OldText);

                // Both flags stay set while the document is rewritten, so the TextChanged and
                // SelectionChanged it raises are not recorded as new edits; the finally block
                // clears them even if loading throws.
                _inUndo = true;
                fb.InUndo = true;
                fb.BeginChange();

                try
                {
                    // The selection is applied after the content is loaded, because loading
                    // replaces the positions the offsets refer to.
                    StringToDoc(_xamlString, fb.Document);
                    ApplySelection(fb, u.SelectionStart, u.SelectionEnd);
                    fb.EndChange();
                }
                catch (Exception ex)
                {
                    ChangeBlockLog.Exception(ex);
                    throw;
                }
            }
            finally
            {
                _inUndo = false;
                fb.InUndo = false;
            }
        }

        public void Redo(FormulaBoxBase fb)
        {
            if (_redoStack.Count == 0) return;
            try
            {
                var u = _redoStack[_redoStack.Count - 1];
                _redoStack.RemoveAt(_redoStack.Count - 1);
                _undoStack.Add(u);

                // computes a new string from the redo information. Really just a reverse undo
                _xamlString = _xamlString.Remove(u.Pos, u.OldText.Length);
                _xamlString = _xamlString.Insert(u.Pos, u.NewText);

                _inUndo = true;
                fb.InUndo = true;
                fb.BeginChange();

                try
                {
                    StringToDoc(_xamlString, fb.Document);

                    // looks at the *current* position on the Redo stack to get the patching state.
                    u = _redoStack[_redoStack.Count - 1];
                    ApplySelection(fb, u.SelectionStart, u.SelectionEnd);

                    // When only the sentinel remains, it is dropped so CanRedo becomes false.
                    if (_redoStack.Count == 1)
                        _redoStack.Clear();

                    fb.EndChange();
                }
                catch (Exception ex)
                {
                    ChangeBlockLog.Exception(ex);
                    throw;
                }
            }
            finally
            {
                _inUndo = false;
                fb.InUndo = false;
            }
        }

        private void ApplySelection(FormulaBoxBase fb, int start, int end)
        {
            // apply a selection.
            if (start != -1 && end != -1)
            {
                try
                {
                    fb.Selection.Select(
fb.Document.ContentStart.GetPositionAtOffset(start),
        fb.Document.ContentStart.GetPositionAtOffset(end)
        );
                    return;
                }
                catch
                {
                }
            }

            // Fallback when no offsets were stored or they no longer fit the document: the caret
            // goes to the last insertion position.
            var p = fb.Document.ContentEnd.GetInsertionPosition(LogicalDirection.Backward);
            fb.Selection.Select(p, p);
        }

        private static string DocToString(FlowDocument doc)
        {
            var ret = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                new TextRange(doc.ContentStart, doc.ContentEnd).Save(ms, DataFormats.Xaml);
                ms.Flush();
                ret = Encoding.UTF8.GetString(ms.ToArray());
            }
            return ret;
        }

        private static void StringToDoc(string str, FlowDocument doc)
        {
            // Empty text is set directly, because loading XAML from an empty stream cannot give a
            // blank document.
            if (string.IsNullOrEmpty(str))
            {
                new TextRange(doc.ContentStart, doc.ContentEnd).Text = str;
                return;
            }
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(str)))
                new TextRange(doc.ContentStart, doc.ContentEnd).Load(ms, DataFormats.Xaml);
        }

        // computes an UndoInfo object to record the transition between two strings.
        // uses a simple algorithm that skips backwards and forwards from the start and end
        // of the strings and records the segment of the string that has changed.
        private UndoInfo MakeUndo(string oldString, string newString)
        {
            // Identical strings give an empty change that only carries the selection; Undo uses
            // this form for the redo sentinel.
            if (oldString == newString)
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = 0,
                    OldText = string.Empty,
                    NewText = string.Empty
                };
            }
            if (string.IsNullOrEmpty(oldString))
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = 0,
                    OldText = string.Empty,
                    NewText = newString
                };
            }
            if (string.IsNullOrEmpty(newString))
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = 0,
                    OldText = oldString,
                    NewText = newString
                };
            }

            int minLength = Math.Min(oldString.Length, newString.Length);
            int start = 0;
            while (start < minLength)
            {
                if (oldString[start] != newString[start])
                    break;
                ++start;
            }
            // One string is a prefix of the other, so the change is the tail after the shared
            // prefix. Example: "ab" to "abc" gives Pos 2, Old "", New "c".
            if (start == minLength)
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = start,
                    OldText = oldString.Substring(start),
                    NewText = newString.Substring(start)
                };
            }

            int oEnd = oldString.Length - 1;
            int nEnd = newString.Length - 1;
            // Common suffix is trimmed, but never into the prefix; the index stops at start, so
            // both segments keep at least one character. Example: "abcd" to "abXd" gives Pos 2,
            // Old "c", New "X".
            while ((oEnd > start) && (nEnd > start))
            {
                if (oldString[oEnd] != newString[nEnd])
                    break;
                --oEnd;
                --nEnd;
            }

            return new UndoInfo
            {
                SelectionStart = _currentSelectionStart,
                SelectionEnd = _currentSelectionEnd,
                Pos = start,
                OldText = oldString.Substring(start, oEnd - start + 1),
                NewText = newString.Substring(start, nEnd - start + 1),
            };
        }

        private void OnFormulaBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Selection is tracked only for user changes, so an undo never overwrites the
            // selection it is restoring.
            if (!_isEnabled || _inUndo) return;
            var fb = sender as FormulaBoxBase;
            if (null == fb) return;
            UpdateSelection(fb);
        }

        void OnFormulaBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_isEnabled || _inUndo)
                return;
            var fb = sender as FormulaBoxBase;
            if (null == fb)
                return;
            StoreUndo(fb);
        }

        /// <summary>
        /// Offsets count symbols from the document start, the same units ApplySelection uses with
        /// GetPositionAtOffset.
        /// </summary>
        void UpdateSelection(FormulaBoxBase fb)
        {
            _currentSelectionStart = fb.Document.ContentStart.GetOffsetToPosition(fb.Selection.Start);
            _currentSelectionEnd = fb.Document.ContentStart.GetOffsetToPosition(fb.Selection.End);
        }
    }
}
