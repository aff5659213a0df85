/*
 * Declares the per-account calendar settings as shared static SettingDefinition values, each
 * pairing a storage key with a typed default. Every definition here passes useCloudConfig: false.
 * Code that reads or writes an account setting refers to these fields, so a field's key and
 * default apply wherever it is used. The class is partial, so other declarations can add
 * definitions to it.
 */
using System;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Calendar.Common.Enums;

namespace OfficeSuite.Calendar.Common;

public partial class CalendarAccountSettingsDefinitions
{
    public static readonly SettingDefinition<string> CalendarName = new("calendar_name", string.Empty, useCloudConfig: false);

    public static readonly SettingDefinition<string> CalendarDisplayName = new("calendar_display_name", string.Empty, useCloudConfig: false);

    /// <summary>
    /// Defaults to None, so an account with no stored type is not treated as any server kind.
    /// </summary>
    public static readonly SettingDefinition<CalendarAccountType> CalendarAccountType = new("calendar_account_type", Enums.CalendarAccountType.None, useCloudConfig: false);

    public static readonly SettingDefinition<string> CalendarServerAddress = new("calendar_server_address", string.Empty, useCloudConfig: false);

    /// <summary>
    /// Defaults to true, matching CalendarHostDataXml, which also assumes folder manipulation when
    /// the XML omits it.
    /// </summary>
    public static readonly SettingDefinition<bool> CalendarServersSupportsFolderManipulation = new("calendar_servers_supports_folder_manipulation", true, useCloudConfig: false);

    /// <summary>
    /// DateTime.MinValue is the default, so an account with no recorded sync reads as the earliest
    /// possible time, which is older than any real sync.
    /// </summary>
    public static readonly SettingDefinition<DateTime> LastSyncDateTimeUTC = new("calendar_last_sync_date", DateTime.MinValue, useCloudConfig: false);

    public static readonly SettingDefinition<bool> NeedsImportFromLocalAccount = new("calendar_needs_import_from_local_account", false, useCloudConfig: false);

    public static readonly SettingDefinition<bool> ProcessMailInvitations = new("process_mail_invitations", true, useCloudConfig: false);

    public static readonly SettingDefinition<bool> SyncRootlessEventsSeparately = new("sync_rootless_events_separately", false, useCloudConfig: false);

    public static readonly SettingDefinition<bool> OverlappingOccurrencesForbidden = new("overlapping_occurrences_forbidden", false, useCloudConfig: false);

    /// <summary>
    /// These two settings govern proposing a new time: one converts the recurrence id to zoned time
    /// and defaults to false, the other allows toggling all-day and defaults to true.
    /// </summary>
    public static readonly SettingDefinition<bool> ProposeNewTimeConvertRecurrenceIdToZonedTime = new("propose_new_time_convert_recurrenceId_to_zoned_time", false, useCloudConfig: false);
    public static readonly SettingDefinition<bool> ProposeNewTimeCanToggleAllDayProperty = new("propose_new_time_can_toggle_allDay_property", true, useCloudConfig: false);

    public static readonly SettingDefinition<bool> CanAddToCalendarFromInbox = new("can_add_to_calendar_from_inbox", true, useCloudConfig: false);

    public static readonly SettingDefinition<bool> ShowEventUpdatedInfoMessage = new("show_event_updated_info_message", true, useCloudConfig: false);

    /// <summary>
    /// Defaults to true, meaning recurrence children are assumed to share the root's remote id
    /// unless an account stores false.
    /// </summary>
    public static readonly SettingDefinition<bool> RecurrenceChildrenHasSameRemoteIdAsRoot = new("recurrence_children_has_same_remote_id_as_root", true, useCloudConfig: false);

    public static readonly SettingDefinition<bool> ForwardEventAddMailHeader = new("forward_event_add_mail_header", false, useCloudConfig: false);
}
