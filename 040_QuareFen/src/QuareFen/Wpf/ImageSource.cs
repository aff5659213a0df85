/*
 * XAML markup extension that resolves an image by name through a settable loader, appending "_rtl"
 * for right-to-left flow, and yields null when no loader is set.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuareFen.Wpf
{
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(BitmapImage))]
    public class ImageSource : System.Windows.Markup.MarkupExtension
    {
        public IImageLoader ImageLoader { get; set; }
        public FlowDirection FlowDirection { get; set; }
        
        public string Name { get; set; }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (ImageLoader != null)
            {
                string name = this.Name;
                if (FlowDirection == FlowDirection.RightToLeft)
                {
                    // For example, Name "Back" with RightToLeft makes LoadImage receive
                    // "Back_rtl"; other directions pass Name unchanged.
                    name += "_rtl";
                }
                return this.ImageLoader.LoadImage(name);
            }
            return null;
        }
    }
}
