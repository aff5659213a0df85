-- The calendar store of one account: its folders, its events (with their reminder state), their attendees and reminders,
-- and the queue of operations waiting for the server.
CREATE TABLE [Folder] ([Id] INTEGER PRIMARY KEY, [SyncStatus] INTEGER NOT NULL DEFAULT 0, [ParentFolderId] INTEGER, [IsChecked] INTEGER,
    [IsExpanded] INTEGER NOT NULL DEFAULT 0, [Local] INTEGER NOT NULL DEFAULT 0, [RemoteId] TEXT, [RemoteVersionId] TEXT, [Name] TEXT,
    [Components] INTEGER NOT NULL DEFAULT 0, [ResourceTypes] INTEGER NOT NULL DEFAULT 0, [FolderFlags] INTEGER NOT NULL DEFAULT 0,
    [ResourceClass] TEXT, [SupportedReportSet] TEXT, [Color] TEXT, [Description] TEXT, [CalendarTimeZone] TEXT, [DefaultCalendar] INTEGER,
    [OrderIndex] INTEGER, [ScheduleTransparency] INTEGER NOT NULL DEFAULT 0, [UserPrincipal] TEXT, [UserPrivileges] INTEGER NOT NULL DEFAULT 0,
    [PrincipalRoot] TEXT, [IsCurrentPrincipal] INTEGER NOT NULL DEFAULT 0, [SubfoldersCount] INTEGER NOT NULL DEFAULT 0);
CREATE TABLE [CalendarEvent] ([Id] INTEGER PRIMARY KEY, [RemoteId] TEXT, [RemoteVersionId] TEXT, [SyncFlag] INTEGER NOT NULL DEFAULT 0,
    [LocalVersion] INTEGER NOT NULL DEFAULT 0, [FolderId] INTEGER NOT NULL, [CreationDate] INTEGER NOT NULL DEFAULT 0,
    [StartDate] INTEGER NOT NULL DEFAULT 0, [StartDateTimeZoneId] TEXT, [EndDate] INTEGER NOT NULL DEFAULT 0, [EndDateTimeZoneId] TEXT,
    [RecurrenceType] INTEGER NOT NULL DEFAULT 0, [Summary] TEXT, [Description] TEXT, [Location] TEXT, [Categories] TEXT,
    [ScheduleType] INTEGER NOT NULL DEFAULT 0, [Transparency] INTEGER NOT NULL DEFAULT 0, [IntendedTransparency] INTEGER NOT NULL DEFAULT 0,
    [EventStatus] INTEGER NOT NULL DEFAULT 0, [Duration] INTEGER NOT NULL DEFAULT 0, [Frequency] INTEGER NOT NULL DEFAULT 0,
    [Until] INTEGER NOT NULL DEFAULT 0, [RecurrenceCount] INTEGER NOT NULL DEFAULT 0, [RecurrenceInterval] INTEGER NOT NULL DEFAULT 0,
    [BySecond] TEXT, [ByMinute] TEXT, [ByHour] TEXT, [ByDay] TEXT, [ByMonthDay] TEXT, [ByYearDay] TEXT, [ByWeekNo] TEXT, [ByMonth] TEXT,
    [BySetPos] TEXT, [WeekStart] INTEGER NOT NULL DEFAULT 0, [RecurrenceId] INTEGER NOT NULL DEFAULT 0, [RecurrenceIdTimeZoneId] TEXT,
    [DeletedOcurrences] TEXT, [OverridenRecurrenceIds] TEXT, [ComponentIdentifier] TEXT, [ComponentSequence] INTEGER NOT NULL DEFAULT 0,
    [ComponentLastModified] INTEGER NOT NULL DEFAULT 0, [OrganizerDisplayName] TEXT, [OrganizerAddress] TEXT, [Comment] TEXT,
    [Priority] INTEGER NOT NULL DEFAULT 0, [OnlineMeetingJoinUrl] TEXT, [OnlineMeetingProperties] TEXT, [OnlineMeetingUpdateUrl] TEXT,
    [OnlineMeetingConfLink] TEXT, [SnoozedReminders] TEXT, [LastReminder] INTEGER, [LastReminderEventOccurrence] INTEGER,
    [NextReminder] INTEGER, [NextReminderEventOccurrence] INTEGER);
CREATE INDEX [IX_CalendarEvent_FolderId_ComponentIdentifier] ON [CalendarEvent] ([FolderId], [ComponentIdentifier]);
CREATE TABLE [CalendarAttendee] ([Id] INTEGER PRIMARY KEY,
    [EventId] INTEGER NOT NULL REFERENCES [CalendarEvent] ([Id]) ON DELETE CASCADE, [SyncFlag] INTEGER NOT NULL DEFAULT 0,
    [LocalVersion] INTEGER NOT NULL DEFAULT 0, [DisplayName] TEXT, [Address] TEXT, [Type] TEXT, [Role] TEXT, [ParticipationStatus] TEXT,
    [DelegatedTo] TEXT, [DelegatedFrom] TEXT, [Rsvp] INTEGER NOT NULL DEFAULT 0, [SentBy] TEXT, [SchedulingStatus] TEXT,
    [SchedulerType] TEXT, [AttendeeOrder] INTEGER NOT NULL DEFAULT 0);
CREATE INDEX [IX_CalendarAttendee_EventId] ON [CalendarAttendee] ([EventId]);
CREATE TABLE [CalendarReminder] ([Id] INTEGER PRIMARY KEY,
    [EventId] INTEGER NOT NULL REFERENCES [CalendarEvent] ([Id]) ON DELETE CASCADE, [SyncFlag] INTEGER NOT NULL DEFAULT 0,
    [LocalVersion] INTEGER NOT NULL DEFAULT 0, [Action] TEXT, [TriggerDate] INTEGER, [TriggerDuration] INTEGER,
    [Repeat] INTEGER NOT NULL DEFAULT 0, [Description] TEXT);
CREATE INDEX [IX_CalendarReminder_EventId] ON [CalendarReminder] ([EventId]);
CREATE TABLE [OperationQueue] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [EntityId] INTEGER NOT NULL, [Key] TEXT, [Value] TEXT);
-- The attendee count of each event, which the occurrence and appointment reads join
CREATE VIEW [CalendarEventCache] AS SELECT [e].[Id] AS [Id],
    (SELECT COUNT(*) FROM [CalendarAttendee] [a] WHERE [a].[EventId] = [e].[Id] AND ([a].[SyncFlag] & 4) = 0) AS [AttendeesCount]
    FROM [CalendarEvent] [e];
-- The INDEX operations that the account's indexer (003's AppointmentsIndexer) reads: each row names what changed, for the
-- event whose id it holds (an attendee's change too).
CREATE TRIGGER [CalendarEvent_Index_Insert] AFTER INSERT ON [CalendarEvent] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[Id], 'INDEX', 'Insert'); END;
CREATE TRIGGER [CalendarEvent_Index_Delete] AFTER DELETE ON [CalendarEvent] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (OLD.[Id], 'INDEX', 'Delete'); END;
CREATE TRIGGER [CalendarEvent_Index_Summary] AFTER UPDATE OF [Summary] ON [CalendarEvent] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[Id], 'INDEX', 'Summary'); END;
CREATE TRIGGER [CalendarEvent_Index_Description] AFTER UPDATE OF [Description] ON [CalendarEvent] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[Id], 'INDEX', 'Description'); END;
CREATE TRIGGER [CalendarEvent_Index_Location] AFTER UPDATE OF [Location] ON [CalendarEvent] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[Id], 'INDEX', 'Location'); END;
CREATE TRIGGER [CalendarEvent_Index_OrganizerDisplayName] AFTER UPDATE OF [OrganizerDisplayName]
    ON [CalendarEvent] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[Id], 'INDEX', 'OrganizerDisplayName'); END;
CREATE TRIGGER [CalendarEvent_Index_OrganizerAddress] AFTER UPDATE OF [OrganizerAddress]
    ON [CalendarEvent] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[Id], 'INDEX', 'OrganizerAddress'); END;
CREATE TRIGGER [CalendarAttendee_Index_Insert] AFTER INSERT ON [CalendarAttendee] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[EventId], 'INDEX', 'InsertAttendee'); END;
CREATE TRIGGER [CalendarAttendee_Index_Delete] AFTER DELETE ON [CalendarAttendee] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (OLD.[EventId], 'INDEX', 'DeleteAttendee'); END;
CREATE TRIGGER [CalendarAttendee_Index_Address] AFTER UPDATE OF [Address] ON [CalendarAttendee] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[EventId], 'INDEX', 'UpdateAttendeeAddress'); END;
CREATE TRIGGER [CalendarAttendee_Index_DisplayName] AFTER UPDATE OF [DisplayName] ON [CalendarAttendee] BEGIN INSERT INTO [OperationQueue]
    ([EntityId], [Key], [Value]) VALUES (NEW.[EventId], 'INDEX', 'UpdateAttendeeDisplayName'); END;
