/*
 * A XAML markup extension that returns a BitmapImage by passing Name to the configured
 * ImageLoader. It returns null when no loader is set.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    [MarkupExtensionReturnType(typeof(BitmapImage))]
    public class ImageSource : MarkupExtension
    {
        public IImageLoader ImageLoader { get; set; }

        public FlowDirection FlowDirection { get; set; }

        public String Name { get; set; }

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            if (ImageLoader != null)
            {
                var name = Name;
                // In right-to-left layouts a mirrored variant is requested instead. For example,
                // "Save" becomes "Save_rtl".
                if (FlowDirection == FlowDirection.RightToLeft) name = name + "_rtl";
                return ImageLoader.LoadImage(name);
            }

            return null;
        }
    }
}
