namespace OfficeSuite.Calendar.Wpf.Views;

/// <summary>
/// Interaction logic for AddCalendarPopupView.xaml
/// </summary>
public partial class AddCalendarPopupView
{
    /// <summary>
    /// Layout comes from the markup, so construction must run InitializeComponent.
    /// </summary>
    public AddCalendarPopupView()
    {
        // Before this call, named elements from the markup are still null.
        this.InitializeComponent();
    }
}
