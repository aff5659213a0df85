using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.ImportWizard.Views;

/// <summary>
/// Interaction logic for ImportWizardMainView.xaml
/// </summary>
public partial class ImportWizardMainView : UserControl
{
    /// <summary>
    /// Host view for the wizard pages.
    /// </summary>
    public ImportWizardMainView()
    {
        InitializeComponent();
    }
}
