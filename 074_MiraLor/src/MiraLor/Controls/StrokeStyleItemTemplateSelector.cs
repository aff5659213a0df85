/*
 * Chooses the item template for dash-type gallery entries: the LD_NOT_SET preset gets the
 * no-outline template, and every other dash preset gets the image template. Any other item type,
 * or a container that is not a FrameworkElement, throws an exception.
 */
using System.Windows;
using System.Windows.Controls;
using DocumentLibrary;

namespace MiraLor.Controls
{
    public class StrokeStyleItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement element)
            {
                if (item is MSPreset<LineDashType> style)
                {
                    if (style.Preset == LineDashType.LD_NOT_SET)
                    {
                        // FindResource searches the element's resource chain and throws if the key
                        // is missing; the "as" cast gives null if the resource is not a
                        // DataTemplate.
                        return element.FindResource("NoOutlineItemTemplate") as DataTemplate;
                    }

                    return element.FindResource("ImageItemTemplate") as DataTemplate;
                }
                else
                {
                    throw new System.NotSupportedException("Stroke Style not supported!");
                }
            }
            else
            {
                throw new System.Exception("Container is null!");
            }
        }
    }
}
