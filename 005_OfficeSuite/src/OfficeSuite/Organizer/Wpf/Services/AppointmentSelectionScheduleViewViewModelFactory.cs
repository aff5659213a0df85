/*
 * Builds an appointment-selection view model from schedule-view occurrences, passing their
 * appointments and recurrence masters into the selection info and mapping each occurrence to event
 * data.
 */
namespace OfficeSuite.Organizer.Wpf.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using OfficeSuite.Organizer.Wpf.Data;
	using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
	using OfficeSuite.Organizer.Wpf.ViewModels;
	using Telerik.Windows.Controls.ScheduleView;

	internal class AppointmentSelectionScheduleViewViewModelFactory : IAppointmentSelectionScheduleViewViewModelFactory
	{
		private readonly IAppointmentSelectionInfoFactory selectionInfoFactory;

		public AppointmentSelectionScheduleViewViewModelFactory(IAppointmentSelectionInfoFactory selectionInfoFactory)
		{
			this.selectionInfoFactory = selectionInfoFactory;
		}

		public AppointmentSelectionViewModel Create(IEnumerable<IOccurrence> occurrences)
		{
			// True only for exactly one occurrence that is not an IAppointmentData with
			// IsRecurrence set; null input gives false.
			bool isRecurring = occurrences != null && occurrences.Count() == 1 &&
			                   !(occurrences.First() is IAppointmentData appointmentData &&
			                     appointmentData.IsRecurrence);

			// Keeps only Occurrence instances and takes their Master as IAppointmentData, which
			// may be null; this query stays lazy until enumerated.
			var radScheduleViewOccurrences =
				occurrences?.Select(o => o as Occurrence).Where(o => o != null).Select(o => o.Master as IAppointmentData);

			// Materialized list of the appointments behind the occurrences, dropping any that are
			// not IAppointmentData.
			var actualAppointments =
				occurrences?.Select(o => o.GetAppointment()).OfType<IAppointmentData>().ToList();

			AppointmentSelectionInfo selectionInfo =
				selectionInfoFactory.CreateSelectionInfo(actualAppointments, radScheduleViewOccurrences, isRecurring);

			return new AppointmentSelectionViewModel(occurrences?.Select(o => o.GetEventDataByComponentIdAndFolder())
				.ToList(), selectionInfo);
		}
	}
}
