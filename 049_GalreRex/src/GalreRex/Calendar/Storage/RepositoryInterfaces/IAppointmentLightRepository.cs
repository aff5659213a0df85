/*
 * Declares read access to lightweight appointment data, fetched by id or as sorted rows filtered
 * by a where string.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Calendar.Storage.Entities;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.RepositoryInterfaces;

public interface IAppointmentLightRepository
{
    Dictionary<ListItemId, AppointmentLight> GetAppointmentsData(IEnumerable<ulong> ids);
    /// <summary>
    /// Each row is an IComparable array, so the sort values can be compared directly. The where
    /// text is passed as a raw string.
    /// </summary>
    List<IComparable[]> GetAppointments(SortProperty[] sortProperties, string where);
}
