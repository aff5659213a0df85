/*
 * Hands out one SummaryGroup per distinct subject. Each is created on first request and reused
 * afterwards, so matching appointments all resolve to the same header object.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class SummaryGrouping : Grouping<SummaryGroup>, Organizer.Wpf.CollectionView.IGrouping<SummaryGroup, AppointmentLight>,
        IGroupObservable<SummaryGroup>
    {
        private readonly Dictionary<string, SummaryGroup> groups = new Dictionary<string, SummaryGroup>(StringComparer.OrdinalIgnoreCase);

        public SummaryGrouping()
        {
        }

        public SummaryGroup Get(AppointmentLight item)
        {
            // A null Summary becomes the empty string, because a Dictionary key cannot be null;
            // untitled appointments therefore share one header.
            var subject = item.Summary ?? string.Empty;

            // The key compares case-insensitively, like Contains, so subjects that differ only in
            // case share one header.
            if (!groups.ContainsKey(subject))
            {
                // The first appointment seen with a subject fixes the spelling the header keeps in
                // Summary.
                groups.Add(subject, new SummaryGroup(this, subject));
            }

            return groups[subject];
        }
    }
}
