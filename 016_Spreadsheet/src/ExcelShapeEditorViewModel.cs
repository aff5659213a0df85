using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DocumentLibrary;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Utils;
using TextEditing;

namespace Spreadsheet
{
    /// <summary>
    /// The spreadsheet's shape editor view model: 074's ShapeEditorViewModel on the sheet's shapes, with the clipboard of
    /// the text being edited in a shape (ExcelShapeEditor binds cut, copy and paste to the base's), the deletion of the selected
    /// shapes (ExcelShapeEditor's Delete), the selection checks that
    /// the shape format panel asks, and the ribbon's text and fill commands on the selected shapes (CommandsDispatcher
    /// binds them ahead of the cells' own, so they act while shapes are selected).
    /// </summary>
    public class ExcelShapeEditorViewModel : ShapeEditorViewModel
    {
        public ExcelShapeEditorViewModel(ICommonShapeEditor implementer, Func<bool> canEditDocument = null, IEditCommandFactory editCommandFactory = null)
            : base(implementer, canEditDocument: canEditDocument, editCommandFactory: editCommandFactory)
        {
        }

        public bool CanCopy => CanCopyText;

        public bool CanCut => CanCutText;

        /// <summary>The text selection of the shape being edited shrinks to its end; editing goes on.</summary>
        public void unselectText()
        {
            if (IsEditingText)
            {
                SetTextSelection(End, End);
            }
        }

        /// <summary>The selected objects leave the sheet (the shape editor's Delete), and with them their handles.</summary>
        public void DeleteSelectedShapes() => ModifyShapeSelection(() => ShapesSheetEditor.deleteSelectedShapes());

        public bool HasPictureInSelection()
        {
            return HasSelectedShape
                && Enumerable.Range(0, ShapesSheetEditor.GetSelectedShapeIds().Count()).Any(ShapesSheetEditor.isSelectedShapePicture);
        }

        /// <summary>
        /// The text commands act on shapes with editable text in the selection; alignment ones (textOnly false) on a
        /// shape's text while one is selected, the others as well on the text being edited.
        /// </summary>
        public void ShapesCanEditTextProperties(object sender, CanExecuteRoutedEventArgs e, bool includeTextEditing)
        {
            if (HasSelectedShape && (HasShapeWithEditableTextPropertiesInSelection || includeTextEditing && IsEditingText))
            {
                e.CanExecute = HasTextProps;
            }
        }

        /// <summary>The vertical alignment of the selected shapes' text can be set.</summary>
        public void CanDoVAlign(object sender, CanExecuteRoutedEventArgs e) => ShapesCanEditTextProperties(sender, e, false);

        /// <summary>The selected shapes take a fill colour.</summary>
        public bool CanChangeCellColor => HasSelectedShape && CanEditDocumentF();

        private void Edit(ExecutedRoutedEventArgs e, Action action)
        {
            action();
            e.Handled = true;
        }

        public void DoShapesToggleBold(object sender, ExecutedRoutedEventArgs e) => Edit(e, ToggleBold);

        public void DoShapesToggleItalic(object sender, ExecutedRoutedEventArgs e) => Edit(e, ToggleItalic);

        public void DoToggleUnderline(object sender, ExecutedRoutedEventArgs e) => Edit(e, ToggleUnderline);

        /// <summary>A shape's text has one kind of underline, which this toggles too.</summary>
        public void DoToggleDoubleUnderline(object sender, ExecutedRoutedEventArgs e) => Edit(e, ToggleUnderline);

        public void DoShapesToggleStrikethrough(object sender, ExecutedRoutedEventArgs e) => Edit(e, ToggleStrikethrough);

        public void DoShapesToggleSuperscript(object sender, ExecutedRoutedEventArgs e) => Edit(e, ToggleSuperscript);

        public void DoShapesToggleSubscript(object sender, ExecutedRoutedEventArgs e) => Edit(e, ToggleSubscript);

        public void DoFontIncrease(object sender, ExecutedRoutedEventArgs e) => Edit(e, FontIncrease);

        public void DoFontDecrease(object sender, ExecutedRoutedEventArgs e) => Edit(e, FontDecrease);

        /// <summary>The colour of the command's parameter becomes the font colour of the shapes' text.</summary>
        public void DoSetFontColor(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is System.Windows.Media.Color color)
                Edit(e, () => FontColor = new ColorItem(color));
        }

        public void DoAlignLeft(object sender, ExecutedRoutedEventArgs e) => Edit(e, () => Align(DocumentLibrary.TextAlignment.LEFT));

        public void DoAlignHCenter(object sender, ExecutedRoutedEventArgs e) => Edit(e, () => Align(DocumentLibrary.TextAlignment.CENTER));

        public void DoAlignRight(object sender, ExecutedRoutedEventArgs e) => Edit(e, () => Align(DocumentLibrary.TextAlignment.RIGHT));

        public void DoAlignTop(object sender, ExecutedRoutedEventArgs e) => SetVerticalAlignment(e, VerticalTextAlignment.AnchorTop);

        public void DoAlignVCenter(object sender, ExecutedRoutedEventArgs e) => SetVerticalAlignment(e, VerticalTextAlignment.AnchorMiddle);

        public void DoAlignBottom(object sender, ExecutedRoutedEventArgs e) => SetVerticalAlignment(e, VerticalTextAlignment.AnchorBottom);

        private void SetVerticalAlignment(ExecutedRoutedEventArgs e, VerticalTextAlignment alignment) =>
            Edit(e, () => EditTextProps(() => ShapesSheetEditor.setTextVerticalAlignment(alignment)));

        /// <summary>The colour of the command's parameter becomes the selected shapes' solid fill.</summary>
        public void DoSetFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            var solid = Spreadsheet.ViewModels.ViewModelsFactory.ShapeFormatViewModel.SideBarShapeFillEditor?.Solid;
            if (solid != null && e.Parameter is System.Windows.Media.Color color)
                Edit(e, () => solid.FillColor = new ColorItem(color));
        }
    }
}
