using System.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Views.Appointments
{
    /// <summary>
    /// The event's body in the HTML editor, shown by the appointment windows under their ribbon.
    /// </summary>
    public partial class AppointmentView : UserControl
    {
        public AppointmentView()
        {
            InitializeComponent();

            // The event's description is what its body editor holds.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is OfficeSuite.Calendar.Wpf.ViewModels.Appointments.AppointmentViewModel viewModel)
                {
                    viewModel.GeneralViewModel.ContentProvider = htmlEditor;
                }
            };
        }
    }
}
