/*
 * Defines a Button that carries a text label, a normal image, optional hover and pressed images,
 * an image opacity and a text wrapping mode, all as dependency properties. The static constructor
 * points WPF at a default style keyed by this type, which is where these values are meant to be
 * consumed. Setting or clearing HoverStateImageSource or PressedStateImageSource runs a callback
 * that keeps the matching HasHoverStateImage or HasPressedStateImage flag in step. Styles can then
 * switch on the flag instead of testing an image for null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OfficeSuite.Controls.Wpf.ImageButton
{
    public class ImageButton : Button
    {
        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register("Text", typeof(string), typeof(ImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ImageSourceProperty
            = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        /// <summary>
        /// Because the change callback runs only when the value actually changes, the flag stays at
        /// its false default until a non-null image is assigned.
        /// </summary>
        public static readonly DependencyProperty HoverStateImageSourceProperty
            = DependencyProperty.Register(nameof(HoverStateImageSource), typeof(ImageSource), typeof(ImageButton),
                new PropertyMetadata(null, new PropertyChangedCallback(OnHoverStateImageSourcePropertyChanged)));

        public static readonly DependencyProperty PressedStateImageSourceProperty
            = DependencyProperty.Register(nameof(PressedStateImageSource), typeof(ImageSource), typeof(ImageButton),
                new PropertyMetadata(null, new PropertyChangedCallback(OnPressedStateImageSourcePropertyChanged)));

        /// <summary>
        /// This flag is set by OnHoverStateImageSourcePropertyChanged. It is also publicly
        /// settable, but any later change to HoverStateImageSource overwrites a value set by hand.
        /// </summary>
        public static readonly DependencyProperty HasHoverStateImageProperty =
            DependencyProperty.Register(nameof(HasHoverStateImage), typeof(bool), typeof(ImageButton),
                new PropertyMetadata(false));

        public static readonly DependencyProperty HasPressedStateImageProperty =
            DependencyProperty.Register(nameof(HasPressedStateImage), typeof(bool), typeof(ImageButton),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to 1.0, meaning fully opaque. The value is stored as given, with no clamping.
        /// </summary>
        public static readonly DependencyProperty ImageOpacityProperty =
            DependencyProperty.Register(nameof(ImageOpacity), typeof(double), typeof(ImageButton),
                new PropertyMetadata(1.0));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(nameof(TextWrapping), typeof(TextWrapping), typeof(ImageButton),
                new PropertyMetadata(TextWrapping.NoWrap));
        static ImageButton()
        {
            // Without this override, the button would take the plain Button default style. Derived
            // classes such as HighlightImageButton inherit this metadata, so they resolve to the
            // same ImageButton style key unless they override it themselves.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ImageSource HoverStateImageSource
        {
            get => (ImageSource)GetValue(HoverStateImageSourceProperty);
            set => SetValue(HoverStateImageSourceProperty, value);
        }

        /// <summary>
        /// The flag follows the new value. For example, assigning an image sets HasHoverStateImage
        /// to true, and setting the source back to null sets it to false again.
        /// </summary>
        private static void OnHoverStateImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imageButton = (ImageButton)d;
            imageButton.HasHoverStateImage = e.NewValue != null;
        }

        public ImageSource PressedStateImageSource
        {
            get => (ImageSource)GetValue(PressedStateImageSourceProperty);
            set => SetValue(PressedStateImageSourceProperty, value);
        }

        /// <summary>
        /// Works like the hover callback, driving HasPressedStateImage from whether the new pressed
        /// image is null.
        /// </summary>
        private static void OnPressedStateImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imageButton = (ImageButton)d;
            imageButton.HasPressedStateImage = e.NewValue != null;
        }

        public bool HasHoverStateImage
        {
            get => (bool)GetValue(HasHoverStateImageProperty);
            set => SetValue(HasHoverStateImageProperty, value);
        }

        public bool HasPressedStateImage
        {
            get => (bool)GetValue(HasPressedStateImageProperty);
            set => SetValue(HasPressedStateImageProperty, value);
        }

        public double ImageOpacity
        {
            get => (double)GetValue(ImageOpacityProperty);
            set => SetValue(ImageOpacityProperty, value);
        }

        public TextWrapping TextWrapping
        {
            get => (TextWrapping)GetValue(TextWrappingProperty);
            set => SetValue(TextWrappingProperty, value);
        }
    }
}
