/*
 * Persisted sign-in-to-edit reminder state: the last reminder date and a count of reminders for
 * today.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("ISignInToEditReminderSettings")]
    public interface ISignInToEditReminderSettings : ISettings
    {
        DateTime LastReminderDate { get; set; }
        int CountToday { get; set; }
    }
}
