namespace OfficeSuite.Mail.Wpf.Views;

/// <summary>
/// Interaction logic for MailAdvancedSearchView.xaml
/// </summary>
public partial class MailAdvancedSearchView
{
    public MailAdvancedSearchView()
    {
        InitializeComponent();
    }
}
