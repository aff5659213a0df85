/*
 * Draws the keyboard-focus border for a tree item over the adorned element. It draws only when
 * FocusedElement is a TreeViewItemWithContextMenu that currently has keyboard focus and a positive
 * size. The border is one device pixel wide and is snapped to device pixels.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GalreRex.Mail.Wpf.Controls.TreeView {
    public class TreeViewItemFocusAdorner : Adorner {
        public TreeViewItemFocusAdorner(UIElement adornedElement) : base(adornedElement) {
        }

        public UIElement FocusedElement { get; set; }
        protected override void OnRender(DrawingContext drawingContext) {
            var focusedItem = FocusedElement as TreeViewItemWithContextMenu;
            if (focusedItem == null || !focusedItem.IsKeyboardFocused)
                return;

            // M11 is the horizontal device scale. At 150% DPI it is 1.5, so pixelSize is about
            // 0.667 device-independent units, which is one physical pixel.
            var compositionTarget = PresentationSource.FromVisual(this).CompositionTarget;
            var  transformToDevice = compositionTarget.TransformToDevice;
            var pixelSize = 1.0 / transformToDevice.M11;
            // If the resource is missing or is not a Brush, the pen falls back to black.
            var focusPen = new Pen(Application.Current.Resources["MailFoldersTreeViewKeyboardFocusedItemBorderBrush"] as Brush ?? Brushes.Black, 1d * pixelSize);
            var point = FocusedElement.TranslatePoint(new Point(0, 0), AdornedElement);
            if (focusedItem.ActualWidth <= 0 || focusedItem.ActualHeight <= 0)
                return;
            
            // Width and height are reduced by one pixel so the right and bottom edges of the
            // stroke stay inside the item's bounds.
            var focusRectangle = new Rect(point.X, point.Y, focusedItem.ActualWidth  - pixelSize,focusedItem.ActualHeight - pixelSize);
                    
                    
            // Guidelines are offset by half the pen width so that each stroke edge falls on a
            // pixel boundary instead of blurring across two pixels.
            var halfPenWidth = focusPen.Thickness / 2;
            var lines        = new GuidelineSet();            
            lines.GuidelinesX.Add(focusRectangle.Left  + halfPenWidth);
            lines.GuidelinesX.Add(focusRectangle.Right + halfPenWidth);

            lines.GuidelinesY.Add(focusRectangle.Top    + halfPenWidth);
            lines.GuidelinesY.Add(focusRectangle.Bottom + halfPenWidth);
            drawingContext.PushGuidelineSet(lines);
            
            // Pop removes the guideline set pushed above, so it does not affect later drawing in
            // this context.
            drawingContext.DrawRectangle(null, focusPen, focusRectangle);
            drawingContext.Pop();
        }
    }
}
