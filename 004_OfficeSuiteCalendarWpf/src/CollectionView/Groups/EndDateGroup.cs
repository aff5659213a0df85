/*
 * A date-range header for the end-date view. It is an AppointmentLight whose EndDate fixes where
 * it sorts, and it holds the TimeRange that an appointment's EndDateTime must fall within to
 * belong. Expanded state is kept in an Expandable tied to the owning grouping.
 */
using System;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.CollectionView.Groups;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    public sealed class EndDateGroup : AppointmentLight, IGroup<AppointmentLight>
    {
        private readonly Grouping<EndDateGroup> groupObserver;
        private readonly Expandable<EndDateGroup> expanable;

        public TimeRange Range { get; }
        
        internal EndDateGroup(Grouping<EndDateGroup> groupObserver, DateGroupType type, DateTime startTime,
            TimeRange range)
        {
            expanable = new Expandable<EndDateGroup>(this, groupObserver);
            this.groupObserver = groupObserver;
            Range = range;
            // Stored as UTC ticks. A Local or Unspecified DateTime is first converted from local
            // time, while a Utc one is kept as is.
            EndDate = startTime.ToUniversalTime().Ticks;
            Type = type;
        }

        public bool Contains(AppointmentLight item)
        {
            return Range.IsWithin(item.EndDateTime);
        }

        public bool IsExpanded
        {
            get => expanable.IsExpanded;
            set => expanable.IsExpanded = value;
        }

        public DateGroupType Type { get; }
    }
}
