/*
 * Declares five index repositories for calendar events: summary, description, location, organizer
 * and attendee. Each one only names its table and the column that links an index row to its event.
 * Everything else comes from IndexEntityRepository. All five use "EventId" as the link column, so
 * rows in each index table refer back to an event by its id.
 */
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Calendar.Storage.Repositories;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;

namespace OfficeSuite.Calendar.Storage.Repositories;

/// <summary>
/// Index rows for event summaries live in the CalendarEventSummaryIndex table.
/// </summary>
internal class CalendarEventSummaryIndexRepository : IndexEntityRepository<CalendarEventSummaryIndex>
{
    public CalendarEventSummaryIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName
    {
        get
        {
            return "CalendarEventSummaryIndex";
        }
    }

    /// <summary>
    /// Gives the base repository the column holding the owning event's id.
    /// </summary>
    protected override string EntityIdColumnName
    {
        get
        {
            return "EventId";
        }
    }
}

/// <summary>
/// Same shape as the summary index, but for event descriptions in CalendarEventDescriptionIndex.
/// </summary>
internal class CalendarEventDescriptionIndexRepository : IndexEntityRepository<CalendarEventDescriptionIndex>
{
    public CalendarEventDescriptionIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName
    {
        get
        {
            return "CalendarEventDescriptionIndex";
        }
    }

    protected override string EntityIdColumnName
    {
        get
        {
            return "EventId";
        }
    }
}

/// <summary>
/// Location text index, stored in CalendarEventLocationIndex.
/// </summary>
internal class CalendarEventLocationIndexRepository : IndexEntityRepository<CalendarEventLocationIndex>
{
    public CalendarEventLocationIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName
    {
        get
        {
            return "CalendarEventLocationIndex";
        }
    }

    protected override string EntityIdColumnName
    {
        get
        {
            return "EventId";
        }
    }
}

/// <summary>
/// Organizer index, stored in CalendarEventOrganizerIndex.
/// </summary>
internal class CalendarEventOrganizerIndexRepository : IndexEntityRepository<CalendarEventOrganizerIndex>
{
    public CalendarEventOrganizerIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName
    {
        get
        {
            return "CalendarEventOrganizerIndex";
        }
    }

    protected override string EntityIdColumnName
    {
        get
        {
            return "EventId";
        }
    }
}

/// <summary>
/// Attendee index, stored in CalendarEventAttendeeIndex and linked by EventId like the others.
/// </summary>
internal class CalendarEventAttendeeIndexRepository : IndexEntityRepository<CalendarEventAttendeeIndex>
{
    public CalendarEventAttendeeIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName
    {
        get
        {
            return "CalendarEventAttendeeIndex";
        }
    }

    protected override string EntityIdColumnName
    {
        get
        {
            return "EventId";
        }
    }
}
