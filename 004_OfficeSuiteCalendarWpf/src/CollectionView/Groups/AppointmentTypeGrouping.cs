/*
 * Hands out one group per appointment type, created on first request and cached in a dictionary,
 * so every appointment of a type lands in the same group instance, which receives this grouping as
 * its observer.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Organizer.Wpf.CollectionView;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class AppointmentTypeGrouping : Grouping<AppointmentTypeGroup>, Organizer.Wpf.CollectionView.IGrouping<AppointmentTypeGroup, AppointmentLight>, IGroupObservable<AppointmentTypeGroup>
    {
        private readonly Dictionary<AppointmentLightType, AppointmentTypeGroup> groups = new Dictionary<AppointmentLightType, AppointmentTypeGroup>();

        public AppointmentTypeGroup Get(AppointmentLight item)
        {
            var appointmentType = item.AppointmentType;
            // Creates the group lazily on first request.
            if (!groups.ContainsKey(appointmentType))
            {
                groups.Add(appointmentType, new AppointmentTypeGroup(this, appointmentType));
            }

            return groups[appointmentType];
        }
    }
}
