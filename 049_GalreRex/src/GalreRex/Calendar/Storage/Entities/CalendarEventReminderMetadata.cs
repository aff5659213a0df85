/*
 * Stores reminder bookkeeping for a calendar component as a DataItem with per-column change
 * tracking. Each tracked property reads through VerifyPartialRead and writes through a setter that
 * ORs its CalendarEventReminderMetadataColumn bit into modificationBits when the value differs or
 * the column was not yet loaded. The internal constructor fills fields directly with no bits set,
 * while the parameterless one leaves defaults for setters to fill. LastReminderDateTime and
 * NextReminderDateTime are views over the tick-valued LastReminder and NextReminder, so writing
 * either view goes through the same tracking.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

public class CalendarEventReminderMetadata : DataItem
{
    /// <summary>
    /// Backing values for the tracked columns. The internal constructor writes them straight in, so
    /// loading data this way sets no modification bits.
    /// </summary>
    private string componentIdentifier;
    private string snoozedReminders;
    private long? lastReminder;
    private long? lastReminderEventOccurrence;
    private long? nextReminder;
    private long? nextReminderEventOccurrence;

    public DateTime? LastReminderDateTime
    {
        // Returns null when LastReminder is null. Otherwise it wraps the stored ticks in a
        // DateTime marked Utc. Reading it goes through the LastReminder getter and its
        // partial-read check.
        get => !this.LastReminder.HasValue
            ? new DateTime?()
            : new DateTime?(new DateTime(this.LastReminder.Value, DateTimeKind.Utc));
        // Stores value.Ticks exactly as given, whatever the Kind of the incoming DateTime, and
        // null clears the column. Either way the LastReminder setter does the change tracking.
        set => this.LastReminder = value.HasValue ? new long?(value.Value.Ticks) : new long?();
    }

    public DateTime? NextReminderDateTime
    {
        // Same conversion as LastReminderDateTime, over NextReminder: stored ticks come back as a
        // Utc DateTime and null stays null.
        get => !this.NextReminder.HasValue
            ? new DateTime?()
            : new DateTime?(new DateTime(this.NextReminder.Value, DateTimeKind.Utc));
        set => this.NextReminder = value.HasValue ? new long?(value.Value.Ticks) : new long?();
    }

    /// <summary>
    /// Used to materialize a row. Each column value is assigned to its field without calling a
    /// setter, so construction marks no column modified.
    /// </summary>
    internal CalendarEventReminderMetadata(
        string componentIdentifier,
        string snoozedReminders,
        long? lastReminder,
        long? lastReminderEventOccurrence,
        long? nextReminder,
        long? nextReminderEventOccurrence)
    {
        this.componentIdentifier = componentIdentifier;
        this.snoozedReminders = snoozedReminders;
        this.lastReminder = lastReminder;
        this.lastReminderEventOccurrence = lastReminderEventOccurrence;
        this.nextReminder = nextReminder;
        this.nextReminderEventOccurrence = nextReminderEventOccurrence;
    }

    /// <summary>
    /// Leaves all fields at their defaults. Values set afterwards through the properties are
    /// tracked in modificationBits.
    /// </summary>
    public CalendarEventReminderMetadata()
    {
    }

    public string ComponentIdentifier
    {
        get
        {
            // Every getter first checks the column's bit with VerifyPartialRead before handing
            // back the field.
            this.VerifyPartialRead((ulong)CalendarEventReminderMetadataColumn.ComponentIdentifier);
            return this.componentIdentifier;
        }
        set
        {
            // OnBeforeSetterInvoked runs first, and only then is the loaded state read, so the
            // equality short-cut applies only once the column is loaded.
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarEventReminderMetadataColumn.ComponentIdentifier);
            // String == compares by value, case-sensitively. An equal string written to an
            // unloaded column still falls through and marks it modified.
            if (value == this.componentIdentifier && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarEventReminderMetadataColumn.ComponentIdentifier;
            this.componentIdentifier = value;
            // A column that was not loaded gets ClearPartialReadFlag after the write. A loaded
            // column needs no further step.
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarEventReminderMetadataColumn.ComponentIdentifier);
        }
    }

    public string SnoozedReminders
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarEventReminderMetadataColumn.SnoozedReminders);
            return this.snoozedReminders;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarEventReminderMetadataColumn.SnoozedReminders);
            if (value == this.snoozedReminders && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarEventReminderMetadataColumn.SnoozedReminders;
            this.snoozedReminders = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarEventReminderMetadataColumn.SnoozedReminders);
        }
    }

    public long? LastReminder
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarEventReminderMetadataColumn.LastReminder);
            return this.lastReminder;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarEventReminderMetadataColumn.LastReminder);
            var lastReminder = this.lastReminder;
            // The nullable comparison checks both value and presence, so null to 0 counts as a
            // change: GetValueOrDefault gives 0 for both, but HasValue differs.
            if (value.GetValueOrDefault() == lastReminder.GetValueOrDefault() &&
                value.HasValue == lastReminder.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarEventReminderMetadataColumn.LastReminder;
            this.lastReminder = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarEventReminderMetadataColumn.LastReminder);
        }
    }

    public long? LastReminderEventOccurrence
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarEventReminderMetadataColumn.LastReminderEventOccurrence);
            return this.lastReminderEventOccurrence;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarEventReminderMetadataColumn.LastReminderEventOccurrence);
            var occurrence = this.lastReminderEventOccurrence;
            // Same null-aware test as LastReminder. An unchanged occurrence on a loaded column
            // leaves modificationBits untouched.
            if (value.GetValueOrDefault() == occurrence.GetValueOrDefault() &&
                value.HasValue == occurrence.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarEventReminderMetadataColumn.LastReminderEventOccurrence;
            this.lastReminderEventOccurrence = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarEventReminderMetadataColumn.LastReminderEventOccurrence);
        }
    }

    public long? NextReminder
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarEventReminderMetadataColumn.NextReminder);
            return this.nextReminder;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarEventReminderMetadataColumn.NextReminder);
            var nextReminder = this.nextReminder;
            // Null-aware comparison again: assigning 5 when 5 is already stored and loaded returns
            // early with no bit set.
            if (value.GetValueOrDefault() == nextReminder.GetValueOrDefault() &&
                value.HasValue == nextReminder.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarEventReminderMetadataColumn.NextReminder;
            this.nextReminder = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarEventReminderMetadataColumn.NextReminder);
        }
    }

    public long? NextReminderEventOccurrence
    {
        get
        {
            this.VerifyPartialRead((ulong)CalendarEventReminderMetadataColumn.NextReminderEventOccurrence);
            return this.nextReminderEventOccurrence;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)CalendarEventReminderMetadataColumn.NextReminderEventOccurrence);
            var reminderEventOccurrence = this.nextReminderEventOccurrence;
            // Same pattern for the next occurrence. Only this column's bit is ORed in, and other
            // columns' bits stay as they were.
            if (value.GetValueOrDefault() == reminderEventOccurrence.GetValueOrDefault() &&
                value.HasValue == reminderEventOccurrence.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)CalendarEventReminderMetadataColumn.NextReminderEventOccurrence;
            this.nextReminderEventOccurrence = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)CalendarEventReminderMetadataColumn.NextReminderEventOccurrence);
        }
    }
}
