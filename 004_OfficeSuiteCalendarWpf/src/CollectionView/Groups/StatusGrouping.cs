/*
 * Maps each attendee status to a single StatusGroup. The group is built the first time an
 * appointment with that status is asked about, and the same object is returned on later calls.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class StatusGrouping : Grouping<StatusGroup>,
        Organizer.Wpf.CollectionView.IGrouping<StatusGroup, AppointmentLight>, IGroupObservable<StatusGroup>
    {
        private readonly Dictionary<Organizer.Common.Enums.ParticipationStatusLight, StatusGroup> groups =
            new Dictionary<Organizer.Common.Enums.ParticipationStatusLight, StatusGroup>();

        public StatusGrouping()
        {
        }

        public StatusGroup Get(AppointmentLight item)
        {
            // Enum keys use default equality, so each distinct value gets exactly one header and
            // no null case can arise.
            var status = item.AttendeeStatusEnum;

            if (!groups.ContainsKey(status))
            {
                groups.Add(status, new StatusGroup(this, status));
            }

            return groups[status];
        }
    }
}
