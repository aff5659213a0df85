using System.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.Views;

/// <summary>
/// Interaction logic for CalendarScheduleView.xaml
/// </summary>
public partial class CalendarScheduleView : UserControl
{
    public CalendarScheduleView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Moves keyboard focus onto the inner schedule control, so that keyboard navigation works
    /// straight away once the view is shown.
    /// </summary>
    public void FocusScheduleView()
    {
        scheduleView.Focus();
    }
}
