/*
 * Code-behind for the feature-rows control used in the layout that includes a one-off plan. It
 * exposes bindable properties for the image of a missing feature, the image of a supported feature
 * and the row height. Each property has a default, so the control renders when none of them is
 * set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MiraLor;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;

/// <summary>
/// Interaction logic for PdfExtraFeaturesRowsWithOneOff.xaml
/// </summary>
public partial class PdfExtraFeaturesRowsWithOneOff : UserControl
{
    /// <summary>
    /// The X image is loaded once during static initialization. All instances share it unless they
    /// set a local value.
    /// </summary>
    public static readonly DependencyProperty MissingFeatureImageSourceProperty = DependencyProperty
        .Register(
            nameof(MissingFeatureImageSource),
            typeof(ImageSource),
            typeof(PdfExtraFeaturesRowsWithOneOff),
            new PropertyMetadata(DpiAwareImageTools.LoadImage("XTableList", "png")));
    /// <summary>
    /// The checkmark default is loaded the same way as in PdfExtraFeaturesRowsNewDesign. It is a
    /// separate registration, so changing one control's default does not affect the other.
    /// </summary>
    public static readonly DependencyProperty SupportedFeatureImageSourceProperty = DependencyProperty
        .Register(
            nameof(SupportedFeatureImageSource),
            typeof(ImageSource),
            typeof(PdfExtraFeaturesRowsWithOneOff),
            new PropertyMetadata(DpiAwareImageTools.LoadImage("CheckmarkTableList", "png")));
    /// <summary>
    /// Row height defaults to 28 and is registered as int, matching the sibling feature-row
    /// control.
    /// </summary>
    public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register(
        nameof(RowHeight),
        typeof(int),
        typeof(PdfExtraFeaturesRowsWithOneOff),
        new PropertyMetadata(28));

    public PdfExtraFeaturesRowsWithOneOff()
    {
        InitializeComponent();
    }

    public ImageSource MissingFeatureImageSource
    {
        get => (ImageSource)GetValue(MissingFeatureImageSourceProperty);
        set => SetValue(MissingFeatureImageSourceProperty, value);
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
