using System.ComponentModel;
using System.Windows;
using QuareFen.Wpf.Windows;

namespace OfficeSuite.Calendar.Wpf.Windows;

/// <summary>
/// The reminders window: lists the alarms of its AlarmsViewModel. AlarmsWindowService keeps one
/// instance and shows it again, so closing it hides it (except when the application shuts down).
/// </summary>
public partial class AlarmsWindow : Window
{
	public AlarmsWindow()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Flashes the window in the taskbar, as the suite's other windows are flashed.
	/// </summary>
	public void Flash()
	{
		new WindowFlashingService().Flash(3);
	}

	protected override void OnClosing(CancelEventArgs e)
	{
		base.OnClosing(e);
		e.Cancel = true;
		Hide();
	}
}
