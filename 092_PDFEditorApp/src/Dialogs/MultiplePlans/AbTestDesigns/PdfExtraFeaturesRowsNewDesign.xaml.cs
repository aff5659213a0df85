/*
 * Code-behind for a feature-rows user control. It exposes two bindable dependency properties, the
 * image shown beside a supported feature and the row height, so XAML or a parent control can style
 * the rows without extra code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MiraLor;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;

/// <summary>
/// Interaction logic for PdfExtraFeaturesRowsNewDesign.xaml
/// </summary>
public partial class PdfExtraFeaturesRowsNewDesign : UserControl
{
    /// <summary>
    /// The checkmark image is loaded once, when the type's static fields are initialized, and that
    /// single instance is the default for every control that does not set its own image.
    /// </summary>
    public static readonly DependencyProperty SupportedFeatureImageSourceProperty = DependencyProperty
        .Register(
            nameof(SupportedFeatureImageSource),
            typeof(ImageSource),
            typeof(PdfExtraFeaturesRowsNewDesign),
            new PropertyMetadata(DpiAwareImageTools.LoadImage("CheckmarkTableList", "png")));
    /// <summary>
    /// Defaults to 28 when nothing is set. The property is registered as int, so bound or assigned
    /// values must be int.
    /// </summary>
    public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register(
        nameof(RowHeight),
        typeof(int),
        typeof(PdfExtraFeaturesRowsNewDesign),
        new PropertyMetadata(28));

    public PdfExtraFeaturesRowsNewDesign()
    {
        InitializeComponent();
    }

    public ImageSource SupportedFeatureImageSource
    {
        get => (ImageSource)GetValue(SupportedFeatureImageSourceProperty);
        set => SetValue(SupportedFeatureImageSourceProperty, value);
    }
    public int RowHeight
    {
        get => (int)GetValue(RowHeightProperty);
        set => SetValue(RowHeightProperty, value);
    }
}
