/*
 * Provides an event-reply service on the shared ManipulateEventService base. The class is declared
 * partial, and the constructor shown here only forwards its dependencies.
 */
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Dialogs;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Services
{
	internal partial class CalendarEventReplier : ManipulateEventService,
		ICalendarEventReplier
	{
		/// <summary>
		/// Passes all five dependencies unchanged to the base class; this constructor adds no state
		/// of its own.
		/// </summary>
		public CalendarEventReplier(IApplication application, IAppointmentWindowFactoryService appointmentWindowFactoryService, IAppointmentDataEditorService appointmentDataEditorService, IAppointmentDataRemoverService appointmentDataRemoverService, ICalendarAppointmentDialogService calendarAppointmentDialogService) : base(application, appointmentWindowFactoryService, appointmentDataEditorService, appointmentDataRemoverService, calendarAppointmentDialogService)
		{
		}
	}
}
