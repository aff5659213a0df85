using System;
using System.Collections.Generic;
using OfficeSuite.Settings;
using QuareFen.Serialization;
using MiraLor.Serialization;
using System.Text.Json;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    /// <summary>
    /// Data model for trial reminder information.
    /// </summary>
    public class TrialReminderData
    {
        /// <summary>
        /// Parameterless constructor, so the JSON deserializer can create instances.
        /// </summary>
        public TrialReminderData()
        {
        }

        public TrialReminderData(DateTime banderolLastDisplayUtc, bool isDialogDisplayed)
        {
            // The caller supplies a UTC value. The constructor does not convert or check
            // DateTimeKind.
            BanderolLastDisplayUtc = banderolLastDisplayUtc;
            IsDialogDisplayed = isDialogDisplayed;
        }

        /// <summary>
        /// Date when the banderol was last displayed.
        /// </summary>
        public DateTime BanderolLastDisplayUtc { get; set; }

        /// <summary>
        /// If the dialog is displayed or not. This is needed because the dialog cannot be displayed twice and once the dialog was displayed it cannot be displayed anymore.
        /// This property prevents this from happening.
        /// </summary>
        public bool IsDialogDisplayed { get; set; }
    }

    /// <summary>
    /// Service for managing trial reminder settings in a multi-user environment.
    /// </summary>
    internal class TrialReminderSettingsService
    {
        /// <summary>
        /// Every read and save goes through this repository, so all accounts share one ReminderData
        /// record.
        /// </summary>
        private readonly ISharedSettingsRepository settingsRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialReminderSettingsService"/> class.
        /// </summary>
        /// <param name="settingsRepository">The settings repository to use.</param>
        public TrialReminderSettingsService(ISharedSettingsRepository settingsRepository)
        {
            this.settingsRepository = settingsRepository;
        }

        /// <summary>
        /// Tries to get reminder data for the specified account ID by deserializing from settings.
        /// </summary>
        /// <param name="accountId">The account ID to get data for.</param>
        /// <param name="reminderData">The deserialized TrialReminderData if found, null otherwise.</param>
        /// <returns>True if reminder data was successfully retrieved, false otherwise.</returns>
        public bool TryGetReminderDataForUser(string accountId, out TrialReminderData reminderData)
        {
            // Stays null when nothing is stored or the stored JSON cannot be read. Both cases end
            // as "no entry" below.
            Dictionary<string, TrialReminderData> reminderDataDictionary = null;

            // This plain read is outside ReadWriteAtomic, so a save running at the same moment may
            // not be visible yet.
            ITrialRegistrationReminderSettings reminderSettings = ((ISettingsRepository)this.settingsRepository).Read<ITrialRegistrationReminderSettings>();

            if (reminderSettings.ReminderData != null)
            {
                // Unreadable JSON is swallowed so the caller gets false. Entries stored under
                // corrupt JSON look absent here.
                try
                {
                    reminderDataDictionary = ObjectSerializer.DeserializeFromJson<Dictionary<string, TrialReminderData>>(
                        reminderSettings.ReminderData,
                        JsonSourceGenerationContext.Default.DictionaryStringTrialReminderData);
                }
                catch
                {
                }
            }

            // The accountId must not be null. Dictionary.TryGetValue throws ArgumentNullException
            // for a null key, and this call is outside the try.
            if (reminderDataDictionary != null && reminderDataDictionary.TryGetValue(accountId, out TrialReminderData foundData))
            {
                reminderData = foundData;
                return true;
            }

            reminderData = null;
            return false;
        }

        /// <summary>
        /// Tries to save reminder data for the specified account ID by serializing to settings.
        /// </summary>
        /// <param name="accountId">The account ID to save data for.</param>
        /// <param name="reminderData">The reminder data to save.</param>
        /// <returns>True if reminder data was successfully saved, false otherwise.</returns>
        internal bool TrySaveReminderData(string accountId, TrialReminderData reminderData)
        {
            // Null or empty account IDs are rejected, so no entry is ever keyed by "".
            if (!string.IsNullOrEmpty(accountId))
            {
                // Any failure inside the core save, including unreadable stored JSON, turns into
                // false instead of an exception.
                try
                {
                    // The core result is ignored. Completing without an exception is treated as
                    // saved.
                    _ = SaveReminderDataCore(accountId, reminderData);
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Core method to save reminder data for the specified account ID using atomic read-write operations.
        /// </summary>
        /// <param name="accountId">The account ID to save data for.</param>
        /// <param name="reminderData">The reminder data to save.</param>
        /// <returns>True if the save operation was successful, false otherwise.</returns>
        private bool SaveReminderDataCore(string accountId, TrialReminderData reminderData)
        {
            // This stays false unless the repository actually invokes the callback.
            bool result = false;

            // Reading, merging and writing inside one ReadWriteAtomic call keeps another writer's
            // entry from being dropped between the read and the write.
            this.settingsRepository.ReadWriteAtomic<ITrialRegistrationReminderSettings>((settings) =>
            {
                Dictionary<string, TrialReminderData> reminderDataDictionary = null;

                // Read existing reminder data
                if (settings.ReminderData != null)
                {
                    // If this throws, the callback ends before ReminderData is reassigned, so the
                    // existing map for other accounts is not overwritten by a new one.
                    reminderDataDictionary = ObjectSerializer.DeserializeFromJson<Dictionary<string, TrialReminderData>>(
                        settings.ReminderData,
                        JsonSourceGenerationContext.Default.DictionaryStringTrialReminderData);
                }

                // Create new dictionary if none exists
                if (reminderDataDictionary == null)
                {
                    // This also covers JSON whose value is the literal null.
                    reminderDataDictionary = new Dictionary<string, TrialReminderData>();
                }

                // Update or add entry for this account
                reminderDataDictionary[accountId] = reminderData;

                // Serialize and save
                settings.ReminderData = ObjectSerializer.SerializeToJson(reminderDataDictionary, JsonSourceGenerationContext.Default.DictionaryStringTrialReminderData);
                
                // The map is written back whole. Example: stored {"a":…}, saving "a" again
                // replaces only the "a" entry and keeps any others.
                result = true;
            });

            return result;
        }
    }
}
