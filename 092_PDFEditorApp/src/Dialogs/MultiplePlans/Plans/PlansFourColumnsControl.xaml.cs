using System.Windows.Controls;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans;

/// <summary>
/// Interaction logic for PlansFourColumnsControl.xaml
/// </summary>
public partial class PlansFourColumnsControl : UserControl
{
    public PlansFourColumnsControl()
    {
        InitializeComponent();
    }
}
