/*
 * Attached property that, when turned on for an MsImage showing a DrawingImage, sets the image to
 * 0.8 times the drawing's size, so one drawing unit maps to one physical pixel at 125% display
 * scaling. Turning it on subscribes to the image's SourceChanged and Unloaded events and resizes
 * at once; turning it off or unloading the image removes both handlers. Elements that are not
 * MsImage are ignored.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace QuareFen.Wpf.Controls.Imaging
{
    /// <summary> Attachable property which makes DrawingImages appear crisp at 125% screen scale. </summary>
    public static class CrispDrawingImageAt125Scale
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(CrispDrawingImageAt125Scale), new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(UIElement element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not MsImage image)
                return;

            // Removing first means setting true twice never subscribes twice, and setting false
            // leaves no handlers behind.
            image.SourceChanged -= ResizeImageOnSourceChanged;
            image.Unloaded -= OnImageUnloaded;

            if ((bool)e.NewValue) {
                image.SourceChanged += ResizeImageOnSourceChanged;
                image.Unloaded += OnImageUnloaded;

                ResizeImage(image);
            }
        }

        private static void ResizeImageOnSourceChanged(object sender, RoutedEventArgs e)
        {
            if (sender is MsImage image)
                ResizeImage(image);
        }

        private static void ResizeImage(MsImage image)
        {
            if (image.Source is DrawingImage drawingImage)
            {
                bool widthHasBinding = BindingOperations.GetBindingExpression(image, FrameworkElement.WidthProperty) != null;
                bool heightHasBinding = BindingOperations.GetBindingExpression(image, FrameworkElement.HeightProperty) != null;

                // A bound Width or Height is left entirely to its binding.
                if (widthHasBinding || heightHasBinding)
                    return;

                // A size set earlier through SetCurrentValue counts as Auto, so a new source can
                // resize the image again.
                bool widthIsAuto = double.IsNaN(image.Width) || DependencyPropertyHelper.GetValueSource(image, FrameworkElement.WidthProperty).IsCurrent;
                bool heightIsAuto = double.IsNaN(image.Height) || DependencyPropertyHelper.GetValueSource(image, FrameworkElement.HeightProperty).IsCurrent;

                // Only sizes the image when both dimensions are Auto or were sized here; any explicit size wins.
                if (widthIsAuto && heightIsAuto)
                {
                    // 0.8 is 1 / 1.25: a 20x20 drawing becomes 16x16 device-independent units,
                    // which render as 20x20 pixels at 125%.
                    var newSize = new Size(drawingImage.Width * 0.8, drawingImage.Height * 0.8);

                    // SetCurrentValue changes the effective value without changing its value
                    // source, which is what the IsCurrent check above relies on.
                    image.SetCurrentValue(FrameworkElement.WidthProperty, newSize.Width);
                    image.SetCurrentValue(FrameworkElement.HeightProperty, newSize.Height);
                }
            }
        }

        private static void OnImageUnloaded(object sender, RoutedEventArgs e)
        {
            if (sender is MsImage image)
            {
                image.SourceChanged -= ResizeImageOnSourceChanged;
                image.Unloaded -= OnImageUnloaded;
            }
        }
    }
}
