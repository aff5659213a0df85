/*
 * Raises ScheduleView.ExpanderContainerOpenedEvent with the date from its ExpanderDataContext when
 * the left mouse button is released on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

record ExpanderDataContext(DateOnly Date, int HiddenSlots);

class ExpanderContainer : Control
{
	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		// The cast throws if DataContext is not an ExpanderDataContext.
		ExpanderDataContext dataContext = (ExpanderDataContext)this.DataContext;

		this.RaiseEvent(new DateOnlyEventArgs(ScheduleView.ExpanderContainerOpenedEvent, dataContext.Date));
		e.Handled = true;

		base.OnMouseLeftButtonUp(e);
	}
}
