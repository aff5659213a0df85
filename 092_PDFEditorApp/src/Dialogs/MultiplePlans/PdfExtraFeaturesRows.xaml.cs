/*
 * A user control that exposes three bindable properties for a features table: the image for a
 * missing feature, the image for a supported feature, and the row height. Defaults come from the
 * registration metadata, so a host only sets the values it wants to change.
 */
using MiraLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public partial class PdfExtraFeaturesRows : UserControl
    {
        /// <summary>
        /// The default image is loaded once, when the static field initialises. That same
        /// ImageSource object is then the default for every instance of the control.
        /// </summary>
        public static readonly DependencyProperty MissingFeatureImageSourceProperty =
            DependencyProperty.Register(
                nameof(MissingFeatureImageSource),
                typeof(ImageSource),
                typeof(PdfExtraFeaturesRows),
                new PropertyMetadata(DpiAwareImageTools.LoadImage("XTableList", "png")));

        /// <summary>
        /// Loaded the same way as the missing-feature image, once per type, and shared as the
        /// default by all rows.
        /// </summary>
        public static readonly DependencyProperty SupportedFeatureImageSourceProperty =
            DependencyProperty.Register(
                nameof(SupportedFeatureImageSource),
                typeof(ImageSource),
                typeof(PdfExtraFeaturesRows),
                new PropertyMetadata(DpiAwareImageTools.LoadImage("CheckmarkTableList", "png")));

        /// <summary>
        /// The row height is an int and defaults to 28. No range is enforced, so zero or negative
        /// values are passed straight through to whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty RowHeightProperty =
            DependencyProperty.Register(
                nameof(RowHeight),
                typeof(int),
                typeof(PdfExtraFeaturesRows),
                new PropertyMetadata(28));

        public PdfExtraFeaturesRows()
        {
            InitializeComponent();
        }

        public ImageSource MissingFeatureImageSource
        {
            get { return (ImageSource)GetValue(MissingFeatureImageSourceProperty); }
            set { SetValue(MissingFeatureImageSourceProperty, value); }
        }

        public ImageSource SupportedFeatureImageSource

        {
            get { return (ImageSource)GetValue(SupportedFeatureImageSourceProperty); }
            set { SetValue(SupportedFeatureImageSourceProperty, value); }
        }

        public int RowHeight
        {
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }
    }
}
