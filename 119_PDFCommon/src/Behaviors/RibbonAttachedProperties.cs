/*
 * Declares the attached property DocumentView, which lets an element carry a reference to a
 * document view element.
 */
using System.Windows;

namespace PDFCommon.Behaviors
{
    public class RibbonAttachedProperties
    {
        /// <summary>
        /// The default is null and there is no change callback, so the property only stores the
        /// reference for code that reads it.
        /// </summary>
        public static readonly DependencyProperty DocumentViewProperty =
                DependencyProperty.RegisterAttached(
                    "DocumentView",
                    typeof(FrameworkElement),
                    typeof(RibbonAttachedProperties),
                    new PropertyMetadata(null));


        public static FrameworkElement GetDocumentView(DependencyObject obj)
        {
            return (FrameworkElement)obj.GetValue(DocumentViewProperty);
        }

        public static void SetDocumentView(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(DocumentViewProperty, value);
        }
    }
}
