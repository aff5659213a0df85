/*
 * Button whose look is driven by eight dependency properties: two image strings, a flag for
 * switching images, two background opacities, image and label margins, and image stretch. The
 * class only stores these values and defines their defaults; none has a change callback, so
 * everything they do comes from the default style selected in the constructor, which binds to
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls
{
    public class ImageHyperlinkButton : Button
    {
        /// <summary>
        /// Names are string literals; each must match its CLR wrapper exactly, or XAML setters and
        /// bindings will not reach the property.
        /// </summary>
        public static readonly DependencyProperty DefaultImageProperty =
            DependencyProperty.Register("DefaultImage", typeof(string), typeof(ImageHyperlinkButton));

        public static readonly DependencyProperty ActiveImageProperty =
            DependencyProperty.Register("ActiveImage", typeof(string), typeof(ImageHyperlinkButton));

        /// <summary>
        /// Defaults to false, so image switching stays off unless a consumer turns it on.
        /// </summary>
        public static readonly DependencyProperty ChangeableImagesProperty =
            DependencyProperty.Register("ChangeableImages", typeof(bool), typeof(ImageHyperlinkButton),
                new PropertyMetadata(false));

        /// <summary>
        /// Both opacities default to 1.0 and thus match, so hover shows no opacity change until one
        /// of them is set; useful values lie between 0 and 1.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(ImageHyperlinkButton),
                new PropertyMetadata(1.0));

        public static readonly DependencyProperty BackgroundOpacityHoverProperty =
            DependencyProperty.Register("BackgroundOpacityHover", typeof(double), typeof(ImageHyperlinkButton),
                new PropertyMetadata(1.0));

        /// <summary>
        /// Thickness(4) means 4 on every side; Thickness is a struct, so each instance gets its own
        /// copy of the default.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty =
            DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(ImageHyperlinkButton),
                new PropertyMetadata(new Thickness(4)));

        /// <summary>
        /// Uniform scales the image to fit while keeping its aspect ratio.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty =
            DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(ImageHyperlinkButton),
                new PropertyMetadata(Stretch.Uniform));

        public static readonly DependencyProperty LabelMarginProperty =
            DependencyProperty.Register("LabelMargin", typeof(Thickness), typeof(ImageHyperlinkButton),
                new PropertyMetadata(new Thickness(4)));

        public ImageHyperlinkButton()
        {
            // Setting the key per instance makes WPF pick the theme style registered for this type
            // instead of the plain Button style.
            this.DefaultStyleKey = typeof(ImageHyperlinkButton);
        }

        public string DefaultImage
        {
            get { return (string)this.GetValue(DefaultImageProperty); }
            set { this.SetValue(DefaultImageProperty, value); }
        }

        public string ActiveImage
        {
            get { return (string)this.GetValue(ActiveImageProperty); }
            set { this.SetValue(ActiveImageProperty, value); }
        }

        public bool ChangeableImages
        {
            get { return (bool)this.GetValue(ChangeableImagesProperty); }
            set { this.SetValue(ChangeableImagesProperty, value); }
        }

        public double BackgroundOpacity
        {
            get { return (double)this.GetValue(BackgroundOpacityProperty); }
            set { this.SetValue(BackgroundOpacityProperty, value); }
        }

        public double BackgroundOpacityHover
        {
            get { return (double)this.GetValue(BackgroundOpacityHoverProperty); }
            set { this.SetValue(BackgroundOpacityHoverProperty, value); }
        }

        public Thickness ImageMargin
        {
            get { return (Thickness)this.GetValue(ImageMarginProperty); }
            set { this.SetValue(ImageMarginProperty, value); }
        }

        public Thickness LabelMargin
        {
            get { return (Thickness)this.GetValue(LabelMarginProperty); }
            set { this.SetValue(LabelMarginProperty, value); }
        }

        public Stretch ImageStretch
        {
            get { return (Stretch)this.GetValue(ImageStretchProperty); }
            set { this.SetValue(ImageStretchProperty, value); }
        }
    }
}
