using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The layer over the sheet view's grid that holds the objects anchored to cells (drop-down lists, buttons): they
    /// stand on its canvas at the places that the view computes.
    /// </summary>
    internal class ExcelViewOverlay : FrameworkElement
    {
        public Canvas GraphicsCanvas { get; } = new Canvas();

        public ExcelViewOverlay()
        {
            AddVisualChild(GraphicsCanvas);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => GraphicsCanvas;

        protected override Size MeasureOverride(Size availableSize)
        {
            GraphicsCanvas.Measure(availableSize);
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            GraphicsCanvas.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
