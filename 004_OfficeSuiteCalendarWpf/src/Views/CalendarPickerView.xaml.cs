namespace OfficeSuite.Calendar.Wpf.Views;

/// <summary>
/// The calendar picker window's tree of the accounts' calendars, over the picker view model's data source.
/// </summary>
public partial class CalendarPickerView
{
    public CalendarPickerView()
    {
        InitializeComponent();
    }
}
