using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MiraLor.Commands;
using MiraLor.Utils;
using TextEditing;

namespace Spreadsheet
{
    /// <summary>
    /// The spreadsheet's shape editor view model: 074's ShapeEditorViewModel on the sheet's shapes, with the clipboard of
    /// the text being edited in a shape (ExcelShapeEditor binds cut, copy and paste to it) and the selection checks that
    /// the shape format panel asks.
    /// </summary>
    public class ExcelShapeEditorViewModel : ShapeEditorViewModel
    {
        public ExcelShapeEditorViewModel(ICommonShapeEditor implementer, Func<bool> canEditDocument = null, IEditCommandFactory editCommandFactory = null)
            : base(implementer, canEditDocument: canEditDocument, editCommandFactory: editCommandFactory)
        {
        }

        public bool CanCopy => CanCopyText;

        public bool CanCut => CanCutText;

        public bool CanPaste => IsEditingText && CanEditDocumentF() && Clipboard.ContainsText();

        public void DoCopy(object sender, ExecutedRoutedEventArgs e)
        {
            Clipboard.SetText(GetText(Start.getTextPosition(), End.getTextPosition()));
        }

        public void DoCut(object sender, ExecutedRoutedEventArgs e)
        {
            DoCopy(sender, e);
            CutText();
        }

        /// <summary>The clipboard's text replaces the selected text, and the cursor stands after it.</summary>
        public void DoPaste(object sender, ExecutedRoutedEventArgs e)
        {
            string text = Clipboard.GetText();
            int start = Start.getTextPosition();
            ReplaceText(start, End.getTextPosition(), text, start + text.Length, start + text.Length);
        }

        /// <summary>The text selection of the shape being edited shrinks to its end; editing goes on.</summary>
        public void unselectText()
        {
            if (IsEditingText)
            {
                SetTextSelection(End, End);
            }
        }

        public bool HasPictureInSelection()
        {
            return HasSelectedShape
                && Enumerable.Range(0, ShapesSheetEditor.GetSelectedShapeIds().Count()).Any(ShapesSheetEditor.isSelectedShapePicture);
        }
    }
}
