/*
 * Draws a one-device-pixel keyboard-focus border around FocusedElement when it is a
 * ContextMenuSharpTreeViewItemBase that holds keyboard focus, using the themed brush or black.
 * FocusedElement is a plain property, so setting it does not re-render, and the border shows the
 * new element on the next render pass.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public class TreeViewItemFocusAdorner : Adorner
    {
        public TreeViewItemFocusAdorner(UIElement adornedElement) : base(adornedElement) { }

        public UIElement FocusedElement { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (FocusedElement is ContextMenuSharpTreeViewItemBase focusedElement && focusedElement.IsKeyboardFocused)
            {
                Matrix transformToDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                // Converts one device pixel to device-independent units: at 150% scaling M11 is
                // 1.5, which gives about 0.67.
                double thicknessToUse = 1 / transformToDevice.M11;

                var thickness = 1;
                var pen = new System.Windows.Media.Pen(Application.Current.Resources["MailFoldersTreeViewKeyboardFocusedItemBorderBrush"] as Brush ?? Brushes.Black, thickness * thicknessToUse);

                //Transform coordinates of the item to the adorner coordinates
                var transformOfTreeViewItem = FocusedElement.TranslatePoint(new Point(0, 0), AdornedElement);

                if (focusedElement.ActualWidth > 0 && focusedElement.ActualHeight > 0)
                {
                    // Width and height are shortened by one device pixel so the right and bottom
                    // edges stay inside the item, and items with no size get no border.
                    var rectangle = new Rect(
                        transformOfTreeViewItem.X,
                        transformOfTreeViewItem.Y,
                        focusedElement.ActualWidth - thicknessToUse,
                        focusedElement.ActualHeight - thicknessToUse
                        );

                    // Guidelines shifted by half the pen width snap each line to the pixel grid,
                    // so the thin border stays sharp.
                    double offset = pen.Thickness / 2;

                    var guidelines = new GuidelineSet();
                    guidelines.GuidelinesX.Add(rectangle.Left + offset);
                    guidelines.GuidelinesX.Add(rectangle.Right + offset);
                    guidelines.GuidelinesY.Add(rectangle.Top + offset);
                    guidelines.GuidelinesY.Add(rectangle.Bottom + offset);
                    drawingContext.PushGuidelineSet(guidelines);

                    drawingContext.DrawRectangle(null, pen, rectangle);
                    drawingContext.Pop();
                }
            }

        }
    }
}
