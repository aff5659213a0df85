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
        }
    }
}
