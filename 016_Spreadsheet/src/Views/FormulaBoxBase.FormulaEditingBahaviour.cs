/*
 * Abstract strategy that FormulaBoxBase hands its editing to, implemented once for formulas and
 * once for rich text. It covers activation and teardown, selection queries and selection setting,
 * plain text, and callbacks for text, selection, undo/redo, updates from other boxes and IME
 * composition.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ExcelLibInterop;
using Spreadsheet.EventSources;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase
    {
        public abstract class FormulaBoxEditingBehavior
        {
            /// <summary>
            /// Font waiting for the next inserted text; it is cleared once applied and on selection
            /// changes.
            /// </summary>
            public Font FontForText = null;
            /// <summary>
            /// Owning box, set right after construction and before any other member runs.
            /// </summary>
            public FormulaBoxBase Editor = null;
            public bool ImmediateUpdate = false;
            
            public abstract void Activate(string text);
            
            public abstract void Activate();
            
            public abstract void Deactivate();
            
            public abstract void Reset();
            
            public abstract void UpdateOnEndEditing();

            public abstract void Select(int start, int length);
            
            public abstract int SelectionStart();
            public abstract int SelectionLength();

            public abstract String PlainText();

            public abstract void UpdateOnUndoRedo();
            public abstract void OnSelectionChanged(FormulaBoxBase sender, RoutedEventArgs e);
            public abstract void OnTextChanged(FormulaBoxBase sender, System.Windows.Controls.TextChangedEventArgs e);
            public abstract void OnFormulaBoxEditorUpdate(object sender, FormulaBoxEditorUpdateEventArgs e);

            public abstract void OnTextCompositionStarted();
            public abstract void OnTextCompositionFinished();
        }
    }    
}
