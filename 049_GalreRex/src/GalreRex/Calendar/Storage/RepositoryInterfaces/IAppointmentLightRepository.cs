using GalreRex.Organizer.Core;
using GalreRex.Organizer.Core.Data;
using GalreRex.Calendar.Storage.Entities;
using System;
using System.Collections.Generic;

namespace GalreRex.Calendar.Storage.RepositoryInterfaces;

/// <summary>
/// Light appointment reads with no full event entity.
/// </summary>
public interface IAppointmentLightRepository
{
    Dictionary<ListItemId, AppointmentLight> GetAppointmentsData(IEnumerable<ulong> ids);
    /// <summary>
    /// Each row is an array of comparable values matching the sort properties; the where text goes
    /// into the query.
    /// </summary>
    List<IComparable[]> GetAppointments(SortProperty[] sortProperties, string where);
}
