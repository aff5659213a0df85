using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The alignment part of the selection's format, as the ribbon's alignment commands set it; ViewModelsFactory
    /// hands out the one instance. A command sets one value of the selection's alignment, or clears it back to the
    /// default where the selection has it already (a toggle), through the engine's selection format.
    /// </summary>
    public class AlignmentFormatRibbonViewModel
    {
        /// <summary>The selection's text wraps in its cells (the in-cell editor then grows down rather than sideways).</summary>
        public bool Wrap => ExcelLibInterop.ExcelLib.GetSelectionFormat(out ExcelLibInterop.Format format) && format.Alignment?.WrapText == true;
        /// <summary>The most indent levels a cell takes.</summary>
        private const int MaxIndent = 15;

        /// <summary>The selection's alignment as the engine reads it; an empty one when there is none.</summary>
        private static Alignment Current => ExcelLib.GetSelectionFormat(out Format format) && format.Alignment != null ? format.Alignment : new Alignment();

        private static void Apply(ExecutedRoutedEventArgs e, Alignment alignment)
        {
            ExcelLib.ApplySelectionFormat(new Format { Alignment = alignment });
            e.Handled = true;
        }

        private static void SetHorizontal(ExecutedRoutedEventArgs e, EHorizontalAlignment value) =>
            Apply(e, new Alignment { Horizontal = Current.Horizontal == value ? EHorizontalAlignment.General : value });

        private static void SetVertical(ExecutedRoutedEventArgs e, EVerticalAlignment value) =>
            Apply(e, new Alignment { Vertical = value });

        private static void SetRotation(ExecutedRoutedEventArgs e, int degrees) =>
            Apply(e, new Alignment { Rotation = Current.Rotation == degrees ? 0 : degrees });

        internal void DoSetTopVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e) => SetVertical(e, EVerticalAlignment.Top);

        internal void DoSetCenterVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e) => SetVertical(e, EVerticalAlignment.Center);

        internal void DoSetBottomVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e) => SetVertical(e, EVerticalAlignment.Bottom);

        internal void DoSetLeftHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e) => SetHorizontal(e, EHorizontalAlignment.Left);

        internal void DoSetCenterHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e) => SetHorizontal(e, EHorizontalAlignment.Center);

        internal void DoSetRightHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e) => SetHorizontal(e, EHorizontalAlignment.Right);

        internal void DoToggleWrapText(object sender, ExecutedRoutedEventArgs e) => Apply(e, new Alignment { WrapText = Current.WrapText != true });

        internal void DoTextAngleCounterclockwise(object sender, ExecutedRoutedEventArgs e) => SetRotation(e, 45);

        internal void DoTextAngleClockwise(object sender, ExecutedRoutedEventArgs e) => SetRotation(e, -45);

        internal void DoTextRotateUp(object sender, ExecutedRoutedEventArgs e) => SetRotation(e, 90);

        internal void DoTextRotateDown(object sender, ExecutedRoutedEventArgs e) => SetRotation(e, -90);

        internal void DoParagraphIncreaseIndent(object sender, ExecutedRoutedEventArgs e) => Apply(e, new Alignment { Indent = System.Math.Min(MaxIndent, (Current.Indent ?? 0) + 1) });

        internal void DoParagraphDecreaseIndent(object sender, ExecutedRoutedEventArgs e) => Apply(e, new Alignment { Indent = System.Math.Max(0, (Current.Indent ?? 0) - 1) });

        /// <summary>The alignment commands run while the workbook can be changed and the selection takes a cell format.</summary>
        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanApplyFormat;
        }

        internal static bool CanApplyFormat => ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true && ExcelLib.CanApplyCellFormat();
    }
}
