/*
 * Declares a Button subclass whose images, opacities, margins and stretch mode are exposed as
 * dependency properties so that a style can bind to them. The class reads none of these values
 * itself. Its only behaviour is setting DefaultStyleKey, which points WPF's default-style lookup
 * at this type instead of at Button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace MiraLor
{
	public class ImageHyperlinkButton : Button
	{
        public ImageHyperlinkButton()
        {
            // Without this line the control would pick up Button's default style, and a style
            // keyed on ImageHyperlinkButton would never be applied.
            this.DefaultStyleKey = typeof(ImageHyperlinkButton);
        }

		#region DependencyProperties
		/// <summary>
		/// Null metadata leaves the default value at null. No change callback is registered, so
		/// setting this property only notifies bindings.
		/// </summary>
		public static readonly DependencyProperty DefaultImageProperty = DependencyProperty.Register("DefaultImage", typeof(ImageSource), typeof(ImageHyperlinkButton), null);		public ImageSource DefaultImage
		{
			get { return (ImageSource)GetValue(DefaultImageProperty); }
			set { SetValue(DefaultImageProperty, value); }
		}

		public static readonly DependencyProperty ActiveImageProperty = DependencyProperty.Register("ActiveImage", typeof(ImageSource), typeof(ImageHyperlinkButton), null);		public ImageSource ActiveImage
		{
			get { return (ImageSource)GetValue(ActiveImageProperty); }
			set { SetValue(ActiveImageProperty, value); }
		}

        /// <summary>
        /// Defaults to false, so a style that relies on this flag sees it off unless a caller sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty ChangeableImagesProperty = DependencyProperty.Register("ChangeableImages", typeof(bool), typeof(ImageHyperlinkButton), new PropertyMetadata(false));

		public bool ChangeableImages
		{
			get { return (bool)GetValue(ChangeableImagesProperty); }
			set { SetValue(ChangeableImagesProperty, value); }
		}

        /// <summary>
        /// The default must be the double literal 1.0d, because WPF rejects property metadata whose
        /// default value type differs from the registered type. A value of 1.0 means fully opaque.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty = DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(ImageHyperlinkButton), new PropertyMetadata(1.0d));
        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// This property has the same 1.0 default as BackgroundOpacity, so by default hovering
        /// changes nothing visible until a caller sets a different value.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityHoverProperty = DependencyProperty.Register("BackgroundOpacityHover", typeof(double), typeof(ImageHyperlinkButton), new PropertyMetadata(1.0d));
        public double BackgroundOpacityHover
        {
            get { return (double)GetValue(BackgroundOpacityHoverProperty); }
            set { SetValue(BackgroundOpacityHoverProperty, value); }
        }

        /// <summary>
        /// new Thickness(4.0d) gives a uniform 4-unit margin on the left, top, right and bottom.
        /// Thickness is a struct, so each instance gets its own copy of the default.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(ImageHyperlinkButton), new PropertyMetadata(new Thickness(4.0d)));		public Thickness ImageMargin
        {
            get { return (Thickness)GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }

        /// <summary>
        /// Stretch.Uniform scales the image to fit its space while keeping its aspect ratio.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register("ImageStretch", typeof(System.Windows.Media.Stretch), typeof(ImageHyperlinkButton), new PropertyMetadata(Stretch.Uniform));
        public Stretch ImageStretch
		{
			get { return (System.Windows.Media.Stretch)GetValue(ImageStretchProperty); }
			set { SetValue(ImageStretchProperty, value); }
		}

        public static readonly DependencyProperty LabelMarginProperty = DependencyProperty.Register("LabelMargin", typeof(Thickness), typeof(ImageHyperlinkButton), new PropertyMetadata(new Thickness(4.0d)));        
        public Thickness LabelMargin
        {
            get { return (Thickness)GetValue(LabelMarginProperty); }
            set { SetValue(LabelMarginProperty, value); }
        }

		#endregion
    }
}
