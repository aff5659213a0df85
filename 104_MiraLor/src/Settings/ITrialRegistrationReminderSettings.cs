/*
 * Internal local-storage settings holding the trial registration reminder data as a string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods("ITrialRegistrationReminderSettings")]
internal interface ITrialRegistrationReminderSettings : ISettings
{
    string ReminderData { get; set; }
}
