/*
 * Supplies one attached property, HeaderArrow, that stores an image source on a menu item or any
 * other element, with Set and Get accessors.
 */
using System.Windows;
using System.Windows.Media;

namespace MiraLor.Utils.AttachedProperties
{
    public class MenuItemCustomizations
    {
        /// <summary>
        /// AffectsRender makes a change to the image invalidate the owner's rendering; the default
        /// is null.
        /// </summary>
        public static readonly DependencyProperty HeaderArrowProperty =
            DependencyProperty.RegisterAttached(
            "HeaderArrow", typeof(ImageSource), typeof(MenuItemCustomizations), 
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static void SetHeaderArrow(DependencyObject element, ImageSource value)
        {
            element.SetValue(HeaderArrowProperty, value);
        }
        public static ImageSource GetHeaderArrow(DependencyObject element)
        {
            return (ImageSource)element.GetValue(HeaderArrowProperty);
        }
    }
}
