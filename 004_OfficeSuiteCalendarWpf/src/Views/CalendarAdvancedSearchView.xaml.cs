namespace OfficeSuite.Calendar.Wpf.Views;

/// <summary>
/// Interaction logic for CalendarAdvancedSearchView.xaml
/// </summary>
public partial class CalendarAdvancedSearchView
{
    public CalendarAdvancedSearchView()
    {
        this.InitializeComponent();
    }
}
