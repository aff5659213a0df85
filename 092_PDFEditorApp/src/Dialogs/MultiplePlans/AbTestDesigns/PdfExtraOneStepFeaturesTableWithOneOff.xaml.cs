/*
 * Code-behind for the one-step features table variant that includes a one-off column; its only
 * setting beyond the XAML is a bindable RowHeight.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;

/// <summary>
/// Interaction logic for PdfExtraOneStepFeaturesTableWithOneOff.xaml
/// </summary>
public partial class PdfExtraOneStepFeaturesTableWithOneOff : UserControl
{
    /// <summary>
    /// Defaults to 28 like the other table variant. The registration is separate, so each control
    /// keeps its own default.
    /// </summary>
    public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register(
        nameof(RowHeight),
        typeof(int),
        typeof(PdfExtraOneStepFeaturesTableWithOneOff),
        new PropertyMetadata(28));


    public PdfExtraOneStepFeaturesTableWithOneOff()
    {
        InitializeComponent();
    }

    public int RowHeight
    {
        get => (int)GetValue(RowHeightProperty);
        set => SetValue(RowHeightProperty, value);
    }
}
