/*
 * Reads lightweight appointment data for lists by passing requests straight to the storage
 * context's AppointmentsLight source.
 */
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Calendar.Core.Services
{
	internal class AppointmentLightDataService : IAppointmentLightDataService
	{
		private readonly ILogger logger;
		readonly ICalendarAccountDbContext storageContext;

		public AppointmentLightDataService(ILogger logger, ICalendarAccountDbContext storageContext)
		{
			this.logger = logger;
			this.storageContext = storageContext;
		}

		/// <summary>
		/// Returns only the dictionary's values, so the list follows the dictionary's enumeration
		/// order rather than the order of ids.
		/// </summary>
		public IReadOnlyList<AppointmentLight> GetAppointments(IEnumerable<ulong> ids)
		{
			return storageContext.AppointmentsLight.GetAppointmentsData(ids.Select(id => id)).Values.ToList();
		}

		/// <summary>
		/// The sort properties and where string are passed to storage unchanged, and each result
		/// row is an array of comparable values.
		/// </summary>
		public List<IComparable[]> GetAppointments(SortProperty[] sortProperties, string where)
		{
			return storageContext.AppointmentsLight.GetAppointments(sortProperties, where);
		}

		public Dictionary<ListItemId, AppointmentLight> GetAppointmentsData(IEnumerable<int> uniqueItemIds)
		{
			// Each int id is cast to ulong. In the default unchecked context a negative id becomes
			// a very large ulong value.
			var eventIds = uniqueItemIds.Select(id => (ulong)id);

			return storageContext.AppointmentsLight.GetAppointmentsData(eventIds);
		}
	}
}
