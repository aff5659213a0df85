/*
 * Reads lightweight appointment records by id, as sorted value rows filtered by a where string, or
 * keyed by list item id.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Calendar.Core.Interfaces;

public interface IAppointmentLightDataService
{
    IReadOnlyList<AppointmentLight> GetAppointments(IEnumerable<ulong> ids);
    List<IComparable[]> GetAppointments(SortProperty[] sortProperties, string where);
    Dictionary<ListItemId, AppointmentLight> GetAppointmentsData(IEnumerable<int> uniqueItemIds);
}
