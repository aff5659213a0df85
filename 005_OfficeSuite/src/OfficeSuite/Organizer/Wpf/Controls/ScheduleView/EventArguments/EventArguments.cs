/*
 * Event argument types for schedule-view appointment changes. The single-appointment created,
 * updated and deleted arguments all carry an Account and an EventDataset, and they add no members,
 * so only the type tells them apart. The batch types carry collections of appointments, and
 * modifications carry before-and-after pairs.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Data;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.EventArguments;

public class AppointmentEventArgs : EventArgs
{
    public Account Account { get; set; }
    public EventDataset Dataset { get; set; }
}

public class AppointmentCreatedEventArgs : AppointmentEventArgs
{
}

public class AppointmentUpdatedEventArgs : AppointmentEventArgs
{
}

public class AppointmentDeletedEventArgs : AppointmentEventArgs
{
}

public class AppointmentsAddedEventArgs : EventArgs
{
    public IEnumerable<IAppointmentData> Appointments { get; set; }
}

public class AppointmentsModifiedEventArgs : EventArgs
{
    public IReadOnlyList<Models.AppointmentUpdateData> AppointmentUpdates { get; set; }
}

public class AppointmentsRemovedEventArgs : EventArgs
{
    public IEnumerable<IAppointmentData> Appointments { get; set; }
}
