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

        // The schedule view model's print request prints the schedule as it is shown, on the printer the user picks.
        DataContextChanged += (sender, e) =>
        {
            if (e.OldValue is ViewModels.ScheduleViewModel2 oldViewModel)
            {
                oldViewModel.PrintInteractionRequest.Raised -= PrintInteractionRequest_Raised;
            }

            if (e.NewValue is ViewModels.ScheduleViewModel2 viewModel)
            {
                viewModel.PrintInteractionRequest.Raised += PrintInteractionRequest_Raised;
            }
        };
    }

    private void PrintInteractionRequest_Raised(object sender, QuareFen.Wpf.InteractionRequest.InteractionRequestedEventArgs<object> e)
    {
        var printDialog = new PrintDialog();
        if (printDialog.ShowDialog() == true)
        {
            printDialog.PrintVisual(scheduleView, "Calendar");
        }

        e.Callback(null);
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
