/*
 * Attached property that sets an Image's Source to a DrawingImage found by resource key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class XamlImageBehavior
    {
        public static readonly DependencyProperty SourceProperty =
          DependencyProperty.RegisterAttached(
            "Source", typeof(string), typeof(XamlImageBehavior),
            new PropertyMetadata(string.Empty, OnSourceChanged));

        public static string GetSource(DependencyObject obj)
        {
            return (string)obj.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject obj, string value)
        {
            obj.SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Null, empty, non-Image targets, and keys that are missing or do not resolve to a
        /// DrawingImage are all ignored. Clearing the property leaves the previous Source in place,
        /// and the lookup runs only when the value changes.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string newSource && !string.IsNullOrEmpty(newSource))
            {
                if (d is Image image)
                {
                    if (image.TryFindResource(newSource) is DrawingImage drawingImage)
                    {
                        image.Source = drawingImage;
                    }
                }
            }
        }
    }
}
