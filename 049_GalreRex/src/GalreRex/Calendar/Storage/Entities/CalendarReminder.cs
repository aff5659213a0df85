/*
 * Represents a calendar event reminder as a DataItem that tracks which of its columns changed and
 * reports synchronization state through ISynchronizableEntity. Reads go through VerifyPartialRead.
 * Writes set the matching CalendarReminderColumn bit in modificationBits, except when an equal
 * value is written to an already loaded column. TriggerDate and TriggerDuration have derived
 * views, TriggerDateTime and TriggerDurationTimeSpan, which the constructor and those two setters
 * recompute through their changed handlers. CopyTo moves the trigger and content columns onto
 * another reminder through its setters, so the copy is tracked there as edits.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Calendar.Storage.Entities;

public class CalendarReminder : DataItem, ISynchronizableEntity, IHasEventId
{
    /// <summary>
    /// Only changes to the trigger (the TriggerDate and TriggerDuration bits) count as
    /// synchronization changes.
    /// </summary>
    public bool HasSynchronizationChanges =>
        (this.modificationBits & (ulong)SynchronizableProperties) != 0UL;

    /// <summary>
    /// Mask tested against modificationBits. Adding a column here makes edits to it count toward
    /// HasSynchronizationChanges.
    /// </summary>
    private const CalendarReminderColumn SynchronizableProperties =
        CalendarReminderColumn.TriggerDate |
        CalendarReminderColumn.TriggerDuration;

    /// <summary>
    /// Backing fields. The internal constructor sets them directly, so a freshly built reminder has
    /// no modification bits.
    /// </summary>
    private ulong eventId;
    private SyncFlag syncFlag;
    private ulong localVersion;
    private string action;
    private long? triggerDate;
    private int? triggerDuration;
    private int repeat;
    private string description;

    /// <summary>
    /// Recomputes TriggerDateTime from the current TriggerDate, read through its getter, so the
    /// field must already hold the new value. Null gives null, and ticks become a DateTime marked
    /// Utc.
    /// </summary>
    private void OnTriggerDatePropertyChanged(long? previousValue) =>
        this.TriggerDateTime = !this.TriggerDate.HasValue
            ? new DateTime?()
            : new DateTime?(new DateTime(this.TriggerDate.Value, DateTimeKind.Utc));

    /// <summary>
    /// Derived value with a private setter. It is refreshed only by OnTriggerDatePropertyChanged,
    /// so with the parameterless constructor it stays null until TriggerDate is assigned.
    /// </summary>
    public DateTime? TriggerDateTime { get; private set; }

    /// <summary>
    /// Recomputes TriggerDurationTimeSpan, treating TriggerDuration as whole seconds: 900 becomes
    /// 00:15:00, -600 becomes minus ten minutes, and null stays null.
    /// </summary>
    private void OnTriggerDurationPropertyChanged(int? previousValue) =>
        this.TriggerDurationTimeSpan = !this.TriggerDuration.HasValue
            ? new TimeSpan?()
            : new TimeSpan?(TimeSpan.FromSeconds(this.TriggerDuration.Value));

    public TimeSpan? TriggerDurationTimeSpan { get; private set; }

    /// <summary>
    /// Copies Action, Description, Repeat, TriggerDate and TriggerDuration through the
    /// destination's setters, so each differing or unloaded column is marked modified there and its
    /// derived trigger views refresh. EventId, SyncFlag and LocalVersion are left alone. Source
    /// values are read through getters with their partial-read checks.
    /// </summary>
    public void CopyTo(CalendarReminder destination)
    {
        destination.Action = this.Action;
        destination.Description = this.Description;
        destination.Repeat = this.Repeat;
        // When TriggerDate or TriggerDuration lands in modificationBits here,
        // destination.HasSynchronizationChanges becomes true. The other three copied columns do
        // not affect it.
        destination.TriggerDate = this.TriggerDate;
        destination.TriggerDuration = this.TriggerDuration;
    }

    /// <summary>
    /// Each trigger field is assigned before its handler runs, because the handlers read the
    /// property back. Swapping the order would derive the views from the field's default null.
    /// </summary>
    internal CalendarReminder(
        ulong eventId,
        SyncFlag syncFlag,
        ulong localVersion,
        string action,
        long? triggerDate,
        int? triggerDuration,
        int repeat,
        string description)
    {
        this.eventId = eventId;
        this.syncFlag = syncFlag;
        this.localVersion = localVersion;
        this.action = action;
        this.triggerDate = triggerDate;
        this.OnTriggerDatePropertyChanged(new long?());
        this.triggerDuration = triggerDuration;
        this.OnTriggerDurationPropertyChanged(new int?());
        this.repeat = repeat;
        this.description = description;
    }

    /// <summary>
    /// Starts with all columns at defaults and both derived trigger views null.
    /// </summary>
    public CalendarReminder()
    {
    }

    public ulong EventId
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.EventId);
            return this.eventId;
        }
        set
        {
            // OnBeforeSetterInvoked runs before the loaded check. An equal value on a loaded
            // column returns without touching modificationBits.
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.EventId);
            if (value == this.eventId && isLoaded)
                return;
            // EventId is tracked but is not in SynchronizableProperties, so changing it alone
            // leaves HasSynchronizationChanges false.
            this.modificationBits |= (ulong)CalendarReminderColumn.EventId;
            this.eventId = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.EventId);
        }
    }

    public SyncFlag SyncFlag
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.SyncFlag);
            return this.syncFlag;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.SyncFlag);
            if (value == this.syncFlag && isLoaded)
                return;
            // Likewise, a SyncFlag change sets only its own bit and does not count as a
            // synchronization change.
            this.modificationBits |= (ulong)CalendarReminderColumn.SyncFlag;
            this.syncFlag = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.SyncFlag);
        }
    }

    public ulong LocalVersion
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.LocalVersion);
            return this.localVersion;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.LocalVersion);
            if (value == this.localVersion && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarReminderColumn.LocalVersion;
            this.localVersion = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.LocalVersion);
        }
    }

    public string Action
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.Action);
            return this.action;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.Action);
            // Strings compare with ==, by value and case-sensitively. Changing Action does not
            // affect HasSynchronizationChanges.
            if (value == this.action && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarReminderColumn.Action;
            this.action = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.Action);
        }
    }

    public long? TriggerDate
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.TriggerDate);
            return this.triggerDate;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.TriggerDate);
            var triggerDate = this.triggerDate;
            // Null-aware comparison: going from null to 0 counts as a change, since
            // GetValueOrDefault matches but HasValue does not.
            if (value.GetValueOrDefault() == triggerDate.GetValueOrDefault() &&
                value.HasValue == triggerDate.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarReminderColumn.TriggerDate;
            // The old value is captured before the field is overwritten and handed to the handler,
            // which then derives TriggerDateTime from the new field.
            var oldTriggerDate = this.triggerDate;
            this.triggerDate = value;
            this.OnTriggerDatePropertyChanged(oldTriggerDate);
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.TriggerDate);
        }
    }

    public int? TriggerDuration
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.TriggerDuration);
            return this.triggerDuration;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.TriggerDuration);
            var triggerDuration = this.triggerDuration;
            // Same null-aware test: setting 900 over a loaded 900 returns early, and
            // TriggerDurationTimeSpan stays as it is.
            if (value.GetValueOrDefault() == triggerDuration.GetValueOrDefault() &&
                value.HasValue == triggerDuration.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarReminderColumn.TriggerDuration;
            var oldTriggerDuration = this.triggerDuration;
            this.triggerDuration = value;
            // Runs after the assignment so TriggerDurationTimeSpan reflects the new seconds value,
            // and before ClearPartialReadFlag for an unloaded column.
            this.OnTriggerDurationPropertyChanged(oldTriggerDuration);
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.TriggerDuration);
        }
    }

    public int Repeat
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.Repeat);
            return this.repeat;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.Repeat);
            // Repeat is a plain int. Its bit is set on change, but it is outside the
            // synchronization mask.
            if (value == this.repeat && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarReminderColumn.Repeat;
            this.repeat = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.Repeat);
        }
    }

    public string Description
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarReminderColumn.Description);
            return this.description;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarReminderColumn.Description);
            if (value == this.description && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarReminderColumn.Description;
            this.description = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarReminderColumn.Description);
        }
    }
}
