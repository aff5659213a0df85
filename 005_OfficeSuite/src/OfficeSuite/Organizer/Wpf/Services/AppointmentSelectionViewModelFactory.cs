/*
 * Builds an appointment-selection view model directly from appointment data, passing all items
 * plus the non-recurrence ones to the selection-info factory.
 */
namespace OfficeSuite.Organizer.Wpf.Services
{
	using System.Collections.Generic;
	using System.Linq;
	using OfficeSuite.Organizer.Wpf.Data;
	using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
	using OfficeSuite.Organizer.Wpf.ViewModels;

	internal class AppointmentSelectionViewModelFactory : IAppointmentSelectionViewModelFactory
	{
		private readonly IAppointmentSelectionInfoFactory selectionInfoFactory;

		public AppointmentSelectionViewModelFactory(IAppointmentSelectionInfoFactory selectionInfoFactory)
		{
			this.selectionInfoFactory = selectionInfoFactory;
		}

		public AppointmentSelectionViewModel Create(IEnumerable<IAppointmentData> occurrences)
		{
			// True for exactly one item, regardless of its recurrence.
			bool isRecurring = occurrences != null && occurrences.Count() == 1;

			// Items with RecurrenceId 0; this list and the event-data list are both null when
			// occurrences is null.
			var actualAppointments = occurrences?.Where(e => e.RecurrenceId == 0).ToList();

			AppointmentSelectionInfo selectionInfo =
				selectionInfoFactory.CreateSelectionInfo(occurrences, actualAppointments, isRecurring);

			return new AppointmentSelectionViewModel(occurrences?.Select(o => o.GetEventDataByComponentIdAndFolder())
				.ToList(), selectionInfo);
		}
	}
}
