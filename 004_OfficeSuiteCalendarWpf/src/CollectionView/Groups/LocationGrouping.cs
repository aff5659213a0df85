/*
 * Hands out one LocationGroup per distinct location. Each is created on first request and reused
 * afterwards, so all appointments with a matching location resolve to the same header object for
 * the grouping's lifetime.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal sealed class LocationGrouping : Grouping<LocationGroup>, Organizer.Wpf.CollectionView.IGrouping<LocationGroup, AppointmentLight>,
        IGroupObservable<LocationGroup>
    {
        private readonly Dictionary<string, LocationGroup> groups = new Dictionary<string, LocationGroup>(StringComparer.OrdinalIgnoreCase);

        public LocationGrouping()
        {
        }

        public LocationGroup Get(AppointmentLight item)
        {
            // A null location becomes the empty string, because a Dictionary key cannot be null;
            // all such appointments share one header.
            var location = item.Location ?? string.Empty;

            // The dictionary key compares case-insensitively, like Contains. Locations that
            // differ only in case therefore share one header.
            if (!groups.ContainsKey(location))
            {
                // The first appointment seen with a location fixes the spelling that the header
                // keeps and displays through Location.
                groups.Add(location, new LocationGroup(this, location));
            }

            return groups[location];
        }
    }
}
