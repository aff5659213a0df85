/*
 * Code-behind for the propose-new-time tab view. Its constructor only loads the view's XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Calendar.Wpf.Views.Appointments.Tabs
{
    /// <summary>
    /// Interaction logic for AppointmentProposeNewTimeView.xaml
    /// </summary>
    public partial class AppointmentProposeNewTimeView : UserControlBase
    {
        public AppointmentProposeNewTimeView()
        {
            this.InitializeComponent();
        }
    }
}
