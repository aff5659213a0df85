namespace OfficeSuite.Mail.Wpf.Views;

/// <summary>
/// Interaction logic for MailViewerEditTab.xaml
/// </summary>
public partial class MailViewerEditTab
{
    /// <summary>
    /// The ribbon tab declares no content of its own.
    /// </summary>
    public MailViewerEditTab()
    {
        InitializeComponent();
    }
}
