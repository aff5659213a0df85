/*
 * Code-behind for a WPF Menu whose items are built from its XAML markup.
 */
using System.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Views.Appointments
{
    public partial class AppointmentMenuBarView : Menu
    {
        public AppointmentMenuBarView()
        {
            InitializeComponent();
        }
    }
}
