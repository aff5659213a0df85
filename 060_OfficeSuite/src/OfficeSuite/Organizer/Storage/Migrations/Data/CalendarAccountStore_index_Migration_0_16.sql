-- The full-text index of one account's calendar: the summary, description, location, organizer and attendees of each event.
CREATE VIRTUAL TABLE [CalendarEventSummaryIndex] USING fts5([EventId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [CalendarEventDescriptionIndex] USING fts5([EventId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [CalendarEventLocationIndex] USING fts5([EventId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [CalendarEventOrganizerIndex] USING fts5([EventId] UNINDEXED, [Content]);
CREATE VIRTUAL TABLE [CalendarEventAttendeeIndex] USING fts5([EventId] UNINDEXED, [Content]);
