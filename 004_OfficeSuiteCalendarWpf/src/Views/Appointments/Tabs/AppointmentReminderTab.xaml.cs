/*
 * Code-behind for a view declared in XAML that derives from UserControlBase instead of
 * UserControl, so it also gets that base's behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Controls;
using QuareFen.Wpf.Controls;

namespace OfficeSuite.Calendar.Wpf.Views.Appointments.Tabs;

/// <summary>
/// Interaction logic for AppointmentReminderTab.xaml
/// </summary>
public partial class AppointmentReminderTab : UserControlBase
{
	public AppointmentReminderTab()
	{
		// The base constructor has already run before this loads the XAML content.
		InitializeComponent();
	}
}
