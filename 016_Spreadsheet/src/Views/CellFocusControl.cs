using System;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Views
{
    using ExcelLibInterop;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;

    /// <summary>
    /// Draws highlight bands along the active cell's row and column, leaving out the part covered
    /// by the selection box.
    /// </summary>
    public class CellFocusControl : Control
    {
        #region Public properites
        public CellAddress ActiveCell
        {
            get { return (CellAddress)GetValue(ActiveCellProperty); }
            set { SetValue(ActiveCellProperty, value); }
        }

        public static readonly DependencyProperty ActiveCellProperty;
        #endregion
        static CellFocusControl()
        {
            // AffectsRender makes WPF call OnRender again whenever ActiveCell changes, so the
            // change callback needs no body.
            ActiveCellProperty = DependencyProperty.Register("ActiveCell", typeof(CellAddress), typeof(CellFocusControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnActiveCellPropertyChanged)));
            CellFocusControl.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CellFocusControl), new FrameworkPropertyMetadata(typeof(CellFocusControl)));
        }


        /// <summary>
        /// Draws the row band in two pieces, from the headings to the selection's left edge and
        /// from its right edge onward, so the selection itself is not painted over.
        /// </summary>
        private void RenderHorizontalPatches(DrawingContext drawingContext, System.Windows.Media.Brush br, Point ptOrigin, Rect activeCellBB, Rect selBBox)
        {
            Size headingsSize = ExcelLib.GetHeadingsSize();
            // Skips drawing when the active cell's bottom edge is not below the column headings.
            if (activeCellBB.Y + activeCellBB.Height > headingsSize.Height)
            {
                Rect hPatchRect = new Rect(
                    -ptOrigin.X + headingsSize.Width, -ptOrigin.Y + activeCellBB.Top,
                    Math.Max(0, selBBox.Left - headingsSize.Width), activeCellBB.Height);
                drawingContext.DrawRectangle(br, null, hPatchRect);
                hPatchRect = new Rect(
                    Math.Max(headingsSize.Width, -ptOrigin.X + selBBox.Right), Math.Max(0, -ptOrigin.Y + activeCellBB.Top),
                    5000, activeCellBB.Height);
                drawingContext.DrawRectangle(br, null, hPatchRect);
            }
        }

        /// <summary>
        /// Draws the column band above and below the selection, or as one band when there is no
        /// selection box.
        /// </summary>
        private void RenderVerticalPatches(DrawingContext drawingContext, System.Windows.Media.Brush br, Point ptOrigin, Rect activeCellBB, Rect selBBox)
        {
            Size headingsSize = ExcelLib.GetHeadingsSize();
            // Skips drawing when the active cell's right edge is not past the row headings.
            if (activeCellBB.X + activeCellBB.Width > headingsSize.Width)
            {
                if (selBBox.IsEmpty)
                {
                    Rect vPatchRect = new Rect(
                        -ptOrigin.X + activeCellBB.Left, -ptOrigin.Y + headingsSize.Height,
                        activeCellBB.Width, 10000);
                    drawingContext.DrawRectangle(br, null, vPatchRect);
                }
                else
                {
                    Rect vPatchRect1 = new Rect(
                        -ptOrigin.X + activeCellBB.Left, -ptOrigin.Y + headingsSize.Height,
                        activeCellBB.Width, selBBox.Top - headingsSize.Height);
                    Rect vPatchRect2 = new Rect(-ptOrigin.X + activeCellBB.Left, -ptOrigin.Y + selBBox.Bottom,
                        activeCellBB.Width, 5000);
                    drawingContext.DrawRectangle(br, null, vPatchRect1);
                    drawingContext.DrawRectangle(br, null, vPatchRect2);
                }
            }
        }

        /// <summary>
        /// Any exception while drawing is caught and dropped, so a failed lookup leaves the bands
        /// undrawn for this pass.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            try
            {
                BaseView baseView = ExcelLib.baseView;

                if (ActiveCell != null && baseView != null)
                {
                    Rect activeCellBB = baseView.CellCooridantes(ActiveCell);
                    Rect selBBox = Utils.ExcelLibInterface.SelectionBoundingBox;

                    // Offset of this control inside its parent; subtracting it turns sheet
                    // coordinates into local ones.
                    Point ptOrigin = TranslatePoint(
                        new Point(0, 0), Parent as UIElement);


                    // if active cell is outside of the visble range, there is nothing to render
                    if (activeCellBB.X + activeCellBB.Width < 0 &&
                        activeCellBB.Y + activeCellBB.Height < 0)
                        return;

                    // When a single-cell box is available it replaces the looked-up rectangle;
                    // otherwise the row and column extents of the active cell range are used,
                    // which can span merged cells.
                    var singleCellBboundingBox = Utils.ExcelLibInterface.ActiveCellBoundingBox;
                    if (!singleCellBboundingBox.IsEmpty)
                    {
                        activeCellBB = singleCellBboundingBox;

                        RenderHorizontalPatches(drawingContext, Background, ptOrigin, activeCellBB, selBBox);
                        RenderVerticalPatches(drawingContext, Background, ptOrigin, activeCellBB, selBBox);
                    }
                    else
                    {
                        TableSelection sel = baseView.GetActiveCellRange();
                        var r1 = baseView.GetRowRangeBoundingBox(sel);

                        if (!r1.IsEmpty)
                            RenderHorizontalPatches(drawingContext, Background, ptOrigin, r1, selBBox);
                        var r2 = baseView.GetColRangeBoundingBox(sel);
                        if (!r2.IsEmpty)
                            RenderVerticalPatches(drawingContext, Background, ptOrigin, r2, selBBox);
                    }
                }
            }
            catch
            {
            }
        }

        private static void OnActiveCellPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
