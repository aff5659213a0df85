/*
 * Wraps a stored calendar event and an Ical.Net calendar in one adapter, created in the
 * constructor. Callers then change that adapter's organizer and attendee list. Build hands back
 * that same instance rather than a copy, so setter calls made after Build still change the object
 * already returned.
 */
using System;
using System.Collections.Generic;
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization.DataTypes;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Core.Adapters
{
    public interface IEntityEventToCalNetEventAdapterBuilder
    {
        void SetOrganizer(String organizerAddress, String organizerDisplayName);
        void RemoveOrganizer();
        void SetAttendees(IEnumerable<CalendarAttendee> calendarAttendees);
    }
    internal class EntityEventToCalNetEventAdapterBuilder : IEntityEventToCalNetEventAdapterBuilder
    {
        private readonly EntityEventToCalNetEventAdapter adapter;

        public EntityEventToCalNetEventAdapterBuilder(CalendarEvent entity, Ical.Net.Calendar calendar)
        {
            this.adapter = new EntityEventToCalNetEventAdapter(entity, calendar);
        }

        public void SetOrganizer(String organizerAddress, String organizerDisplayName)
        {
            // Only the address is required. A null display name is passed through to the adapter
            // unchecked.
            if (organizerAddress == null)
            {
                throw new ArgumentNullException(nameof(organizerAddress));
            }

            this.adapter.SetOrganizerAddress(organizerAddress, organizerDisplayName);
        }

        public void RemoveOrganizer()
        {
            this.adapter.Organizer = null;
        }

        public void SetAttendees(IEnumerable<CalendarAttendee> calendarAttendees)
        {
            // Clearing first makes this a replacement rather than an append. An empty sequence
            // leaves the event with no attendees.
            this.adapter.Attendees.Clear();
            calendarAttendees.ForEach(ca => this.adapter.AddAttendee(ca));
        }

        public EntityEventToCalNetEventAdapter Build()
        {
            return this.adapter;
        }
    }
}
