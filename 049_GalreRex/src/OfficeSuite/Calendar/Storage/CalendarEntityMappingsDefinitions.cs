/*
 * Builds, once, the table of storage mappings for the calendar module and publishes it through the
 * static Mappings property. Each EntityMapping pairs an entity type with a table name and a list
 * of property descriptors. Each descriptor carries a column name and two delegates: Get reads the
 * value from an entity, and Set writes a stored value back. For enum-typed members, Set casts the
 * stored integer back to the enum. All seven mappings are collected in a local list inside the
 * static constructor and assigned to the field only at the end. Three types (CalendarEvent,
 * CalendarEventLight and CalendarEventReminderMetadata) point at the same "CalendarEvent" table,
 * each covering a different subset of its columns, so a column added to that table has to be added
 * to every type that should see it.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Mappings;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Mappings;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Mappings;

namespace OfficeSuite.Calendar.Storage
{
    /// <summary>
    /// Holds no instance state. Everything lives in the static field, so constructing this class
    /// only yields an empty object, and the mappings are reached through the type itself.
    /// </summary>
    public class CalendarEntityMappingsDefinitions
    {
        /// <summary>
        /// Stays null until the static constructor finishes. It is written in exactly one place,
        /// the last statement of that constructor. The CLR runs the static constructor before the
        /// first access to Mappings, so outside readers see either nothing or the complete list.
        /// </summary>
        private static List<EntityMapping> mappings;
        /// <summary>
        /// Returns the same list instance on every call, typed as a plain sequence. Every caller
        /// therefore shares the same EntityMapping and descriptor objects, and nothing here
        /// rebuilds them per request.
        /// </summary>
        public static IEnumerable<EntityMapping> Mappings => mappings;

        /// <summary>
        /// Runs once per application domain, triggered by the first access to a static member of
        /// this class. Any exception thrown while building a descriptor would surface as a
        /// TypeInitializationException on that access and on every later access.
        /// </summary>
        static CalendarEntityMappingsDefinitions()
        {
            // This local deliberately has the same name as the static field and shadows it inside
            // the constructor. That is why the final assignment has to qualify the field with the
            // class name.
            var mappings = new List<EntityMapping>();

            // Maps folders, including calendar collections, to the "Folder" table. The first
            // descriptor is IdPropertyDescriptor, which is given no Name here. SyncStatus,
            // Components, ResourceTypes, FolderFlags, ScheduleTransparency and UserPrivileges are
            // held as integers, and Set casts them back to their enums. Such a cast does not
            // validate: a stored 2 in FolderFlags becomes (FolderFlags)2 whether or not the enum
            // declares that value. IsChecked uses a nullable-bool descriptor while HasSubfolders
            // uses an optional-boolean one, so these two three-state flags go through different
            // descriptor classes. OrderIndex and ParentFolderId are nullable ints, so a folder can
            // have no order or no parent.
            mappings.Add(new EntityMapping<Folder>
            {
                EntityType = typeof(Folder),
                Table = "Folder",
                PropertyMappings = new List<IPropertyDescriptor>
                {
                    new IdPropertyDescriptor<Folder>(),
                    new IntPropertyDescriptor<Folder>{ Name = "SyncStatus", Get = f => f.SyncStatus, Set = (f, v) => f.SyncStatus = (SyncStatus)v },
                    new BooleanPropertyDescriptor<Folder>{ Name = "IsExpanded", Set = (e, v) => e.IsExpanded = v, Get = e => e.IsExpanded },
                    new BooleanPropertyDescriptor<Folder>{ Name = "Local", Set = (e, v) => e.Local = v, Get = e => e.Local },
                    new NullablePropertyDescriptor<Folder, bool>{ Name = "IsChecked", Set = (e, v) => e.IsChecked = v, Get = e => e.IsChecked },
                    new StringPropertyDescriptor<Folder>{ Name = "CalendarTimeZone", Get = f => f.CalendarTimeZone, Set = (f, v) => f.CalendarTimeZone = v },
                    new StringPropertyDescriptor<Folder>{ Name = "Color", Get = f => f.Color, Set = (f, v) => f.Color = v },
                    new IntPropertyDescriptor<Folder>{ Name = "Components", Get = f => f.Components, Set = (f, v) => f.Components = (CalendarComponents)v },
                    new BooleanPropertyDescriptor<Folder>{ Name = "DefaultCalendar", Get = f => f.DefaultCalendar, Set = (f, v) => f.DefaultCalendar = v },
                    new StringPropertyDescriptor<Folder>{ Name = "Description", Get = f => f.Description, Set = (f, v) => f.Description = v },
                    new StringPropertyDescriptor<Folder>{ Name = "Name", Get = f => f.Name, Set = (f, v) => f.Name = v },
                    new NullableIntPropertyDescriptor<Folder>{ Name = "OrderIndex", Get = f => f.OrderIndex, Set = (f, v) => f.OrderIndex = v },
                    new NullableIntPropertyDescriptor<Folder>{ Name = "ParentFolderId", Get = f => f.ParentFolderId, Set = (f, v) => f.ParentFolderId = v },
                    new StringPropertyDescriptor<Folder>{ Name = "RemoteId", Get = f => f.RemoteId, Set = (f, v) => f.RemoteId = v },
                    new StringPropertyDescriptor<Folder>{ Name = "RemoteVersion", Get = f => f.RemoteVersion, Set = (f, v) => f.RemoteVersion = v },
                    new StringPropertyDescriptor<Folder>{ Name = "ResourceClass", Get = f => f.ResourceClass, Set = (f, v) => f.ResourceClass = v },
                    new IntPropertyDescriptor<Folder>{ Name = "ResourceTypes", Get = f => f.ResourceTypes, Set = (f, v) => f.ResourceTypes = (ResourceTypes)v },
                    new IntPropertyDescriptor<Folder>{ Name = "FolderFlags", Get = f => f.FolderFlags, Set = (f, v) => f.FolderFlags = (FolderFlags)v },
                    new IntPropertyDescriptor<Folder>{ Name = "ScheduleTransparency", Get = f => f.ScheduleTransparency, Set = (f, v) => f.ScheduleTransparency = (EventTransparency)v },
                    new StringPropertyDescriptor<Folder>{ Name = "SupportedReportSet", Get = f => f.SupportedReportSet, Set = (f, v) => f.SupportedReportSet = v },
                    new StringPropertyDescriptor<Folder>{ Name = "UserPrincipal", Get = f => f.UserPrincipal, Set = (f, v) => f.UserPrincipal = v },
                    new IntPropertyDescriptor<Folder>{ Name = "UserPrivileges", Get = f => f.UserPrivileges, Set = (f, v) => f.UserPrivileges = (UserPrivileges)v },
                    new OptionalBooleanPropertyDescriptor<Folder>{ Name = "HasSubfolders", Set = (e, v) => e.HasSubfolders = v, Get = e => e.HasSubfolders },
                    new StringPropertyDescriptor<Folder>{ Name = "PrincipalRoot", Set = (e, v) => e.PrincipalRoot = v, Get = e => e.PrincipalRoot },
                    new BooleanPropertyDescriptor<Folder>{ Name = "IsCurrentPrincipal", Set = (e, v) => e.IsCurrentPrincipal = v, Get = e => e.IsCurrentPrincipal }
                }
            });

            // Maps the full event record to the "CalendarEvent" table. The By* recurrence parts,
            // Categories, DeletedOcurrences and OverridenRecurrenceIds are each stored in a single
            // column through a collection descriptor. Their Get uses ?. so a null collection
            // yields a null value instead of throwing, and Set hands the stored value straight to
            // the property. Dates, Duration, Until and RecurrenceId are longs. EventStatus,
            // Frequency, RecurrenceType, SyncFlag, ScheduleType, Transparency,
            // IntendedTransparency and WeekStart are ints cast back to their enums on Set;
            // WeekStart uses System.DayOfWeek. The Name strings, including their spelling, are
            // what the descriptors carry, so renaming a C# property does not rename its column.
            mappings.Add(new EntityMapping<CalendarEvent>
            {
                EntityType = typeof(CalendarEvent),
                Table = "CalendarEvent",
                PropertyMappings = new List<IPropertyDescriptor>
                {
                    new IdPropertyDescriptor<CalendarEvent>(),
                    new SingleDayOfWeekCollectionPropertyDescriptor<CalendarEvent>{ Name = "ByDay", Get = c => c.ByDay?.SerializedValue, Set = (c, v) => c.ByDay = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "ByHour", Get = c => c.ByHour?.SerializedValue, Set = (c, v) => c.ByHour = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "ByMinute", Get = c => c.ByMinute?.SerializedValue, Set = (c, v) => c.ByMinute = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "ByMonth", Get = c => c.ByMonth?.SerializedValue, Set = (c, v) => c.ByMonth = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "ByMonthDay", Get = c => c.ByMonthDay?.SerializedValue, Set = (c, v) => c.ByMonthDay = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "BySecond", Get = c => c.BySecond?.SerializedValue, Set = (c, v) => c.BySecond = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "BySetPos", Get = c => c.BySetPos?.SerializedValue, Set = (c, v) => c.BySetPos = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "ByWeekNo", Get = c => c.ByWeekNo?.SerializedValue, Set = (c, v) => c.ByWeekNo = v},
                    new SingleColumnIntCollectionPropertyDescriptor<CalendarEvent>{ Name = "ByYearDay", Get = c => c.ByYearDay?.SerializedValue, Set = (c, v) => c.ByYearDay = v},
                    new SingleColumnStringCollectionPropertyDescriptor<CalendarEvent>{ Name = "Categories", Get = c => c.Categories?.SerializedValue, Set = (c, v) => c.Categories = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "ComponentIdentifier", Get = c => c.ComponentIdentifier, Set = (c, v) => c.ComponentIdentifier = v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "ComponentLastModified", Get = c => c.ComponentLastModified, Set = (c, v) => c.ComponentLastModified = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "ComponentSequence", Get = c => c.ComponentSequence, Set = (c, v) => c.ComponentSequence = v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "CreationDate", Get = c => c.CreationDate, Set = (c, v) => c.CreationDate = v},
                    new SingleColumnLongCollectionPropertyDescriptor<CalendarEvent>{ Name = "DeletedOcurrences", Get = c => c.DeletedOcurrences?.SerializedValue, Set = (c, v) => c.DeletedOcurrences = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "Description", Get = c => c.Description, Set = (c, v) => c.Description = v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "Duration", Get = c => c.Duration, Set = (c, v) => c.Duration = v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "EndDate", Get = c => c.EndDate, Set = (c, v) => c.EndDate = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "EndDateTimeZoneId", Get = c => c.EndDateTimeZoneId, Set = (c, v) => c.EndDateTimeZoneId = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "EventStatus", Get = c => c.EventStatus, Set = (c, v) => c.EventStatus = (ParticipationStatus)v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "FolderId", Get = c => c.FolderId, Set = (c, v) => c.FolderId = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "Frequency", Get = c => c.Frequency, Set = (c, v) => c.Frequency = (RecurrenceFrequency)v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "Location", Get = c => c.Location, Set = (c, v) => c.Location = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "OrganizerAddress", Get = c => c.OrganizerAddress, Set = (c, v) => c.OrganizerAddress = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "OrganizerDisplayName", Get = c => c.OrganizerDisplayName, Set = (c, v) => c.OrganizerDisplayName = v},
                    new SingleColumnLongCollectionPropertyDescriptor<CalendarEvent>{ Name = "OverridenRecurrenceIds", Get = c => c.OverridenRecurrenceIds?.SerializedValue, Set = (c, v) => c.OverridenRecurrenceIds = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "RecurrenceCount", Get = c => c.RecurrenceCount, Set = (c, v) => c.RecurrenceCount = v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "RecurrenceId", Get = c => c.RecurrenceId, Set = (c, v) => c.RecurrenceId = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "RecurrenceIdTimeZoneId", Get = c => c.RecurrenceIdTimeZoneId, Set = (c, v) => c.RecurrenceIdTimeZoneId = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "RecurrenceInterval", Get = c => c.RecurrenceInterval, Set = (c, v) => c.RecurrenceInterval = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "RecurrenceType", Get = c => c.RecurrenceType, Set = (c, v) => c.RecurrenceType = (EventRecurrenceType)v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "SyncFlag", Get = c => c.SyncFlag, Set = (c, v) => c.SyncFlag = (SyncFlag)v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "LocalVersion", Get = c => c.LocalVersion, Set = (c, v) => c.LocalVersion = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "ScheduleType", Get = c => c.ScheduleType, Set = (c, v) => c.ScheduleType = (EventScheduleType)v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "StartDate", Get = c => c.StartDate, Set = (c, v) => c.StartDate = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "StartDateTimeZoneId", Get = c => c.StartDateTimeZoneId, Set = (c, v) => c.StartDateTimeZoneId = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "Summary", Get = c => c.Summary, Set = (c, v) => c.Summary = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "Transparency", Get = c => c.Transparency, Set = (c, v) => c.Transparency = (EventTransparency)v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "IntendedTransparency", Get = c => c.IntendedTransparency, Set = (c, v) => c.IntendedTransparency = (EventTransparency)v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "UniqueIdentifier", Get = c => c.UniqueIdentifier, Set = (c, v) => c.UniqueIdentifier = v},
                    new LongPropertyDescriptor<CalendarEvent>{ Name = "Until", Get = c => c.Until, Set = (c, v) => c.Until = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "VersionIdentifier", Get = c => c.VersionIdentifier, Set = (c, v) => c.VersionIdentifier = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "WeekStart", Get = c => c.WeekStart, Set = (c, v) => c.WeekStart = (DayOfWeek)v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "AccountEmailAddress", Get = c => c.AccountEmailAddress, Set = (c, v) => c.AccountEmailAddress = v},
                    new StringPropertyDescriptor<CalendarEvent>{ Name = "Comment", Get = c => c.Comment, Set = (c, v) => c.Comment = v},
                    new IntPropertyDescriptor<CalendarEvent>{ Name = "Priority", Get = c => c.Priority, Set = (c, v) => c.Priority = v},
                }
            });

            // A narrow view over the same "CalendarEvent" table with six members: Id,
            // UniqueIdentifier, VersionIdentifier, SyncFlag, LocalVersion and FolderId. The Name
            // strings match the ones in the full CalendarEvent mapping, so both types read the
            // same columns. A CalendarEventLight loaded through this mapping carries only these
            // members. Writing one back can touch only these columns, leaving the recurrence, text
            // and date columns to the full mapping.
            mappings.Add(new EntityMapping<CalendarEventLight>
            {
                EntityType = typeof(CalendarEventLight),
                Table = "CalendarEvent",
                PropertyMappings = new List<IPropertyDescriptor>
                {
                    new IdPropertyDescriptor<CalendarEventLight>(),
                    new StringPropertyDescriptor<CalendarEventLight>{ Name = "UniqueIdentifier", Get = c => c.UniqueIdentifier, Set = (c, v) => c.UniqueIdentifier = v},
                    new StringPropertyDescriptor<CalendarEventLight>{ Name = "VersionIdentifier", Get = c => c.VersionIdentifier, Set = (c, v) => c.VersionIdentifier = v},
                    new IntPropertyDescriptor<CalendarEventLight>{ Name = "SyncFlag", Get = c => c.SyncFlag, Set = (c, v) => c.SyncFlag = (SyncFlag)v},
                    new LongPropertyDescriptor<CalendarEventLight>{ Name = "LocalVersion", Get = c => c.LocalVersion, Set = (c, v) => c.LocalVersion = v},
                    new IntPropertyDescriptor<CalendarEventLight>{ Name = "FolderId", Get = c => c.FolderId, Set = (c, v) => c.FolderId = v},
                }
            });

            // Maps attendees to the "CalendarAttendee" table. EventId holds the owning event's Id
            // as a plain int. Unlike the event's EventStatus, ParticipationStatus is stored here
            // as a string with no enum cast, so any text round-trips unchanged. The DelegatedTo
            // and DelegatedFrom getters call SerializedValue without ?., so they expect both
            // collections to be non-null whenever an attendee is read for storage. SyncFlag and
            // LocalVersion follow the same int-cast and long pattern as events. AttendeeOrder is a
            // plain int.
            mappings.Add(new EntityMapping<CalendarAttendee>
            {
                EntityType = typeof(CalendarAttendee),
                Table = "CalendarAttendee",
                PropertyMappings = new List<IPropertyDescriptor>
                {
                    new IdPropertyDescriptor<CalendarAttendee>(),
                    new IntPropertyDescriptor<CalendarAttendee>{ Name = "SyncFlag", Get = c => c.SyncFlag, Set = (c, v) => c.SyncFlag = (SyncFlag)v},
                    new LongPropertyDescriptor<CalendarAttendee>{ Name = "LocalVersion", Get = c => c.LocalVersion, Set = (c, v) => c.LocalVersion = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "Address", Get = c => c.Address, Set = (c, v) => c.Address = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "DisplayName", Get = c => c.DisplayName, Set = (c, v) => c.DisplayName = v},
                    new IntPropertyDescriptor<CalendarAttendee>{ Name = "EventId", Get = c => c.EventId, Set = (c, v) => c.EventId = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "ParticipationStatus", Get = c => c.ParticipationStatus, Set = (c, v) => c.ParticipationStatus = v},
                    new SingleColumnStringCollectionPropertyDescriptor<CalendarAttendee>{ Name = "DelegatedTo", Get = c => c.DelegatedTo.SerializedValue, Set = (c, v) => c.DelegatedTo = v},
                    new SingleColumnStringCollectionPropertyDescriptor<CalendarAttendee>{ Name = "DelegatedFrom", Get = c => c.DelegatedFrom.SerializedValue, Set = (c, v) => c.DelegatedFrom = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "Role", Get = c => c.Role, Set = (c, v) => c.Role = v},
                    new BooleanPropertyDescriptor<CalendarAttendee>{ Name = "Rsvp", Get = c => c.Rsvp, Set = (c, v) => c.Rsvp = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "SchedulerType", Get = c => c.SchedulerType, Set = (c, v) => c.SchedulerType = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "SchedulingStatus", Get = c => c.SchedulingStatus, Set = (c, v) => c.SchedulingStatus = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "SentBy", Get = c => c.SentBy, Set = (c, v) => c.SentBy = v},
                    new StringPropertyDescriptor<CalendarAttendee>{ Name = "Type", Get = c => c.Type, Set = (c, v) => c.Type = v},
                    new IntPropertyDescriptor<CalendarAttendee>{ Name = "AttendeeOrder", Get = c => c.AttendeeOrder, Set = (c, v) => c.AttendeeOrder = v},
                }
            });

            // Maps reminders to the "CalendarReminder" table, linked to their event through
            // EventId. TriggerDate (nullable long) and TriggerDuration (nullable int) are
            // independent nullable columns, so a reminder row may carry one, both or neither.
            // Repeat is a plain int. Action and Description are free strings with no enum
            // conversion. SyncFlag and LocalVersion repeat the per-row sync fields used by events
            // and attendees.
            mappings.Add(new EntityMapping<CalendarReminder>
            {
                EntityType = typeof(CalendarReminder),
                Table = "CalendarReminder",
                PropertyMappings = new List<IPropertyDescriptor>
                {
                    new IdPropertyDescriptor<CalendarReminder>(),
                    new IntPropertyDescriptor<CalendarReminder>{ Name = "EventId", Get = c => c.EventId, Set = (c, v) => c.EventId = v},
                    new IntPropertyDescriptor<CalendarReminder>{ Name = "SyncFlag", Get = c => c.SyncFlag, Set = (c, v) => c.SyncFlag = (SyncFlag)v},
                    new LongPropertyDescriptor<CalendarReminder>{ Name = "LocalVersion", Get = c => c.LocalVersion, Set = (c, v) => c.LocalVersion = v},
                    new StringPropertyDescriptor<CalendarReminder>{ Name = "Action", Get = c => c.Action, Set = (c, v) => c.Action = v},
                    new NullableLongPropertyDescriptor<CalendarReminder>{ Name = "TriggerDate", Get = c => c.TriggerDate, Set = (c, v) => c.TriggerDate = v},
                    new NullableIntPropertyDescriptor<CalendarReminder>{ Name = "TriggerDuration", Get = c => c.TriggerDuration, Set = (c, v) => c.TriggerDuration = v},
                    new IntPropertyDescriptor<CalendarReminder>{ Name = "Repeat", Get = c => c.Repeat, Set = (c, v) => c.Repeat = v},
                    new StringPropertyDescriptor<CalendarReminder>{ Name = "Description", Get = c => c.Description, Set = (c, v) => c.Description = v}
                }
            });

            // A third view over the "CalendarEvent" table that reads only the reminder bookkeeping
            // columns plus Id and UniqueIdentifier. SnoozedReminders is stored in one column
            // through its own collection descriptor, and its Get uses ?. so an event with no
            // snoozed reminders yields null. The four Last/Next reminder values are nullable
            // longs: null means no value rather than zero, so a time of 0 stays distinguishable
            // from an unset one.
            mappings.Add(new EntityMapping<CalendarEventReminderMetadata>
            {
                EntityType = typeof(CalendarEventReminderMetadata),
                Table = "CalendarEvent",
                PropertyMappings = new List<IPropertyDescriptor>
                {
                    new IdPropertyDescriptor<CalendarEventReminderMetadata>(),
                    new StringPropertyDescriptor<CalendarEventReminderMetadata>{ Name = "UniqueIdentifier", Get = c => c.UniqueIdentifier, Set = (c, v) => c.UniqueIdentifier = v},
                    new SingleColumnSnoozedReminderCollectionPropertyDescriptor<CalendarEventReminderMetadata>{ Name = "SnoozedReminders", Get = c => c.SnoozedReminders?.SerializedValue, Set = (c, v) => c.SnoozedReminders = v},
                    new NullableLongPropertyDescriptor<CalendarEventReminderMetadata>{ Name = "LastReminder", Get = c => c.LastReminder, Set = (c, v) => c.LastReminder = v},
                    new NullableLongPropertyDescriptor<CalendarEventReminderMetadata>{ Name = "LastReminderEventOccurrence", Get = c => c.LastReminderEventOccurrence, Set = (c, v) => c.LastReminderEventOccurrence = v},
                    new NullableLongPropertyDescriptor<CalendarEventReminderMetadata>{ Name = "NextReminder", Get = c => c.NextReminder, Set = (c, v) => c.NextReminder = v},
                    new NullableLongPropertyDescriptor<CalendarEventReminderMetadata>{ Name = "NextReminderEventOccurrence", Get = c => c.NextReminderEventOccurrence, Set = (c, v) => c.NextReminderEventOccurrence = v},
                }
            });

            // Maps queued operations to the "OperationQueue" table, whose name differs from the
            // type name OperationQueueItem. Each row holds an integer EntityId and a free-form
            // Key/Value string pair. Nothing in this mapping ties EntityId to a particular table,
            // so what it refers to depends on how the Key is used elsewhere.
            mappings.Add(new EntityMapping<OperationQueueItem>
            {
                EntityType = typeof(OperationQueueItem),
                Table = "OperationQueue",
                PropertyMappings = new List<IPropertyDescriptor>
                {
                    new IdPropertyDescriptor<OperationQueueItem>(),
                    new IntPropertyDescriptor<OperationQueueItem>{ Name = "EntityId", Get = c => c.EntityId, Set = (c, v) => c.EntityId = v},
                    new StringPropertyDescriptor<OperationQueueItem>{ Name = "Key", Get = c => c.Key, Set = (c, v) => c.Key = v},
                    new StringPropertyDescriptor<OperationQueueItem>{ Name = "Value", Get = c => c.Value, Set = (c, v) => c.Value = v},
                }
            });

            // Must be qualified with the class name. Because the local list shadows the static
            // field, an unqualified mappings = mappings would assign the local to itself and leave
            // the field, and so Mappings, null. Placing this assignment last means the field never
            // holds a partly filled list.
            CalendarEntityMappingsDefinitions.mappings = mappings;
        }
    }
}
