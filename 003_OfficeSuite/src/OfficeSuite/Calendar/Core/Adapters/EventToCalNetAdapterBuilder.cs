/*
 * Wraps an EventToCalNetAdapter created eagerly in the constructor, so the entity is converted
 * once up front and the setters then overwrite the organizer, the attendees and the calendar's
 * method on that same instance. Build returns that instance rather than a copy, so calls made
 * after Build still change it.
 */
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Core.Adapters;

using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using Ical.Net;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Interfaces;

internal class EventToCalNetAdapterBuilder : IEventToCalNetAdapterBuilder
{
    private readonly EventToCalNetAdapter adapter;
    private readonly Calendar calendar;

    public EventToCalNetAdapterBuilder(CalendarEvent entity, Calendar calendar, IHtmlToTextConverter htmlToTextConverter, ILogger logger)
    {
        this.entity = entity;
        adapter = new EventToCalNetAdapter(entity, calendar, htmlToTextConverter, logger);
        this.calendar = calendar;
    }

    private readonly CalendarEvent entity;

    /// <summary>
    /// Unlike the adapter, which ignores a null address, this throws.
    /// </summary>
    public void SetOrganizer(string organizerAddress, string organizerDisplayName)
    {
        if (organizerAddress == null)
        {
            throw new ArgumentNullException(nameof(organizerAddress));
        }

        adapter.SetOrganizerAddress(organizerAddress, organizerDisplayName);
    }

    public void RemoveOrganizer()
    {
        adapter.Organizer = null;
    }

    /// <summary>
    /// Replaces the attendee list built by the constructor; the given attendees are added as
    /// passed, without the deleted-flag filter the constructor applies.
    /// </summary>
    public void SetAttendees(IEnumerable<CalendarAttendee> calendarAttendees)
    {
        adapter.Attendees.Clear();
        calendarAttendees.ForEach(ca => adapter.AddAttendee(ca));
    }

    public EventToCalNetAdapter Build()
    {
        return adapter;
    }

    /// <summary>
    /// Sets METHOD on the shared Calendar object, not on the event, so it applies to the whole
    /// calendar.
    /// </summary>
    public void SetMethod(string method)
    {
        calendar.Method = method;
    }
}
