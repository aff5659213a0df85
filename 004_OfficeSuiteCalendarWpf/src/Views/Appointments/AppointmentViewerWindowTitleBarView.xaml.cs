/*
 * Code-behind for a user control whose entire content is declared in its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace OfficeSuite.Calendar.Wpf.Views.Appointments;

public partial class AppointmentViewerWindowTitleBarView : UserControl
{
	#region .ctor

	public AppointmentViewerWindowTitleBarView()
	{
		// Builds that markup's elements; without this call the control renders empty.
		InitializeComponent();
	}

	#endregion .ctor
}
