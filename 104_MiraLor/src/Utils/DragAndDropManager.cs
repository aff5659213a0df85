using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiraLor.Utils
{
    /// <summary>
    /// A drag of a list's or tree's item (a page of the files to combine, a bookmark) that shows the
    /// item's picture beside the pointer while it runs.
    /// </summary>
    public static class DragAndDropManager
    {
        /// <summary>The element as it is drawn now, at 96 dpi; null for no element or one not laid out.</summary>
        public static BitmapSource ConvertUIElementToImage(UIElement element)
        {
            if (element == null || element.RenderSize.Width < 1 || element.RenderSize.Height < 1)
            {
                return null;
            }

            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(element.RenderSize.Width), (int)Math.Ceiling(element.RenderSize.Height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>Runs the drag as DragDrop.DoDragDrop does (it returns when the drop ends), with the image at the pointer where one is given.</summary>
        public static DragDropEffects DoDragDrop(DependencyObject dragSource, object data, DragDropEffects allowedEffects, BitmapSource image)
        {
            var popup = new Popup
            {
                Child = new Image { Source = image, Opacity = 0.7 },
                Placement = PlacementMode.MousePoint,
                AllowsTransparency = true,
                IsHitTestVisible = false,
                IsOpen = image != null
            };
            try
            {
                return DragDrop.DoDragDrop(dragSource, data, allowedEffects);
            }
            finally
            {
                popup.IsOpen = false;
            }
        }
    }
}
