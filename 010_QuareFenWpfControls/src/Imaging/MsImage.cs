using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QuareFen.Wpf.Imaging;

namespace QuareFen.Wpf.Controls.Imaging
{
    /// <summary>
    /// An image given by its moniker: the name under which the application's resources hold an
    /// <see cref="ImageMoniker"/> (a XAML drawing or a bitmap) or an image source. Between BeginInit and
    /// EndInit the moniker is resolved once, at EndInit.
    /// </summary>
    public class MsImage : Image
    {
        public static readonly DependencyProperty MonikerProperty = DependencyProperty.Register(
            nameof(Moniker), typeof(string), typeof(MsImage), new PropertyMetadata(null, OnMonikerChanged));

        public static readonly RoutedEvent SourceChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SourceChanged), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(MsImage));

        private bool initializing;

        static MsImage()
        {
            SourceProperty.OverrideMetadata(typeof(MsImage), new FrameworkPropertyMetadata(null, OnSourceChanged));
        }

        public string Moniker
        {
            get => (string)GetValue(MonikerProperty);
            set => SetValue(MonikerProperty, value);
        }

        public event RoutedEventHandler SourceChanged
        {
            add => AddHandler(SourceChangedEvent, value);
            remove => RemoveHandler(SourceChangedEvent, value);
        }

        public override void BeginInit()
        {
            initializing = true;
            base.BeginInit();
        }

        public override void EndInit()
        {
            base.EndInit();
            initializing = false;
            UpdateSource();
        }

        private static void OnMonikerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (MsImage)d;
            if (!image.initializing)
            {
                image.UpdateSource();
            }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MsImage)d).RaiseEvent(new RoutedEventArgs(SourceChangedEvent));
        }

        private void UpdateSource()
        {
            Source = string.IsNullOrEmpty(Moniker) ? null : Resolve(TryFindResource(Moniker) ?? Application.Current?.TryFindResource(Moniker));
        }

        private static ImageSource Resolve(object resource)
        {
            switch (resource)
            {
                case ImageSource imageSource:
                    return imageSource;
                case ImageMoniker moniker when moniker.Source != null:
                    return Load(moniker.Source, moniker.ImageType);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A XAML image is a component whose root is the drawing (or a dictionary holding it); a PNG is
        /// read as a bitmap.
        /// </summary>
        private static ImageSource Load(Uri source, ImageType imageType)
        {
            try
            {
                if (imageType == ImageType.Xaml)
                {
                    object component = Application.LoadComponent(source);
                    return component as ImageSource
                        ?? (component as ResourceDictionary)?.Values.OfType<ImageSource>().FirstOrDefault();
                }

                return new BitmapImage(source);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is InvalidOperationException || ex is System.Windows.Markup.XamlParseException)
            {
                // An image that its assembly does not hold stays empty.
                return null;
            }
        }
    }
}
