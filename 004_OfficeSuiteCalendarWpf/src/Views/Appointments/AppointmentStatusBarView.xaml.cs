/*
 * Code-behind for a WPF UserControl whose content is built from its XAML markup.
 */
using System.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Views.Appointments
{
    public partial class AppointmentStatusBarView : UserControl
    {
        public AppointmentStatusBarView()
        {
            InitializeComponent();
        }
    }
}
