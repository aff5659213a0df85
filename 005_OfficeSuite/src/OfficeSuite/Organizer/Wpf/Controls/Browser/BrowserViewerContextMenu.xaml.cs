namespace OfficeSuite.Organizer.Wpf.Controls.Browser;

/// <summary>
/// Interaction logic for BrowserViewerContextMenu.xaml
/// </summary>
public partial class BrowserViewerContextMenu
{
    /// <summary>
    /// All behaviour is defined in XAML.
    /// </summary>
    public BrowserViewerContextMenu()
    {
        InitializeComponent();
    }
}
