/*
 * Code-behind for a user control with no logic of its own beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace OfficeSuite.Calendar.Wpf.Views.Appointments;

public partial class AppointmentWindowTitleBarView : UserControl
{
	#region .ctor

	public AppointmentWindowTitleBarView()
	{
		// Creates and wires the elements declared in the XAML, including any named fields.
		InitializeComponent();
	}

	#endregion .ctor
}
