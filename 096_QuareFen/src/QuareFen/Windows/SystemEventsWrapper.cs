/*
 * Exposes the system TimeChanged event through the app's ISystemEvents interface.
 */
using Microsoft.Win32;
using ISystemEvents = QuareFen.Core.ISystemEvents;

namespace QuareFen.Windows;

public class SystemEventsWrapper : ISystemEvents
{
	public event EventHandler? TimeChanged
	{
		add => SystemEvents.TimeChanged += value;
		remove => SystemEvents.TimeChanged -= value;
	}
}
