/*
 * Holds two attached bitmap properties, a normal image and a hover image, that styles or templates
 * can read from any UIElement. The class only stores them and never switches between them itself.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    public class ImageTextButton
    {
        #region ImageSource Property

        /// <summary>
        /// Defaults to null. AffectsRender causes a redraw when the image changes.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.RegisterAttached(
            "ImageSource",
            typeof(BitmapImage),
            typeof(ImageTextButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static void SetImageSource(UIElement element, BitmapImage value)
        {
            element.SetValue(ImageSourceProperty, value);
        }

        public static BitmapImage GetImageSource(UIElement element)
        {
            return (BitmapImage)element.GetValue(ImageSourceProperty);
        }
        #endregion

        #region HoverImageSource Property

        /// <summary>
        /// Same default and render behaviour as ImageSource. The accessors take UIElement, so they
        /// can't be used on dependency objects that aren't UI elements.
        /// </summary>
        public static readonly DependencyProperty HoverImageSourceProperty =
            DependencyProperty.RegisterAttached(
            "HoverImageSource",
            typeof(BitmapImage),
            typeof(ImageTextButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static void SetHoverImageSource(UIElement element, BitmapImage value)
        {
            element.SetValue(HoverImageSourceProperty, value);
        }

        public static BitmapImage GetHoverImageSource(UIElement element)
        {
            return (BitmapImage)element.GetValue(HoverImageSourceProperty);
        }
        #endregion
    }
}
