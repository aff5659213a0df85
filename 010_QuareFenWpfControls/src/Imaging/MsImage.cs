using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QuareFen.Wpf.Imaging;

namespace QuareFen.Wpf.Controls.Imaging
{
    /// <summary>
    /// An image named by its moniker: the resource of that key (an image, or the ImageMoniker of the
    /// application's image monikers dictionary, whose XAML or PNG file is loaded) becomes its source.
    /// SourceChanged tells that a new source was set.
    /// </summary>
    public class MsImage : Image
    {
        public static readonly DependencyProperty MonikerProperty =
            DependencyProperty.Register(nameof(Moniker), typeof(string), typeof(MsImage), new PropertyMetadata(null, OnMonikerChanged));

        public event RoutedEventHandler SourceChanged;

        public string Moniker
        {
            get => (string)GetValue(MonikerProperty);
            set => SetValue(MonikerProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SourceProperty)
            {
                SourceChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        private static void OnMonikerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (MsImage)d;
            string moniker = (string)e.NewValue;
            image.Source = string.IsNullOrEmpty(moniker) ? null : LoadSource(image.TryFindResource(moniker));
        }

        private static ImageSource LoadSource(object resource)
        {
            if (resource is ImageMoniker imageMoniker)
            {
                // An image file that is not shipped leaves the image empty.
                try
                {
                    return imageMoniker.ImageType == ImageType.PngImageType
                        ? new BitmapImage(imageMoniker.Source)
                        : Application.LoadComponent(imageMoniker.Source) as ImageSource;
                }
                catch (System.IO.IOException)
                {
                    return null;
                }
            }

            return resource as ImageSource;
        }
    }
}
