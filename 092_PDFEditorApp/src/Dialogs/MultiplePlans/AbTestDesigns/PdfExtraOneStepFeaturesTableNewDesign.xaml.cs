/*
 * Code-behind for a one-step features table control; its only setting beyond the XAML is a
 * bindable RowHeight.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;

/// <summary>
/// Interaction logic for PdfExtraOneStepFeaturesTableNewDesign.xaml
/// </summary>
public partial class PdfExtraOneStepFeaturesTableNewDesign : UserControl
{
    /// <summary>
    /// Falls back to 28 unless a value is bound or set on the instance. The type is int, so only
    /// int values are accepted.
    /// </summary>
    public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register(
        nameof(RowHeight),
        typeof(int),
        typeof(PdfExtraOneStepFeaturesTableNewDesign),
        new PropertyMetadata(28));


    public PdfExtraOneStepFeaturesTableNewDesign()
    {
        InitializeComponent();
    }

    public int RowHeight
    {
        get => (int)GetValue(RowHeightProperty);
        set => SetValue(RowHeightProperty, value);
    }
}
