using System.Collections.Generic;
using System.Text.Json;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using MiraLor.Serialization;
using OfficeSuite.Settings;

namespace MiraLor.Settings
{
    /// <summary>
    /// Shared service for reading and saving TrialExpiredDialogData from ExeShared settings.
    /// </summary>
    public class TrialExpiredDialogSettingsService
    {
        /// <summary>
        /// Every read and save goes through this repository, so all accounts share one settings
        /// record.
        /// </summary>
        private readonly ISharedSettingsRepository settingsRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialExpiredDialogSettingsService"/> class.
        /// </summary>
        /// <param name="settingsRepository">The settings repository to use.</param>
        public TrialExpiredDialogSettingsService(ISharedSettingsRepository settingsRepository)
        {
            this.settingsRepository = settingsRepository;
        }

        /// <summary>
        /// Tries to get TrialExpiredDialogData for the specified account ID by deserializing from settings.
        /// </summary>
        /// <param name="accountId">The account ID to get data for.</param>
        /// <param name="dialogData">The deserialized TrialExpiredDialogData if found, null otherwise.</param>
        /// <returns>True if dialog data was successfully retrieved, false otherwise.</returns>
        public bool TryGetDialogDataForUser(string accountId, out TrialExpiredDialogData dialogData)
        {
            // Stays null when nothing is stored or the stored JSON cannot be read. Both cases end
            // as "no entry" below.
            Dictionary<string, TrialExpiredDialogData> dialogDataDictionary = null;

            // This plain read is outside ReadWriteAtomic, so a save running at the same moment may
            // not be visible yet.
            ITrialExpiredDialogSettings dialogSettings = ((ISettingsRepository)this.settingsRepository).Read<ITrialExpiredDialogSettings>();

            if (dialogSettings.DialogData != null)
            {
                // Unreadable JSON is swallowed so the caller gets false instead of an exception.
                // An entry stored under corrupt JSON therefore looks absent here.
                try
                {
                    dialogDataDictionary = ObjectSerializer.DeserializeFromJson<Dictionary<string, TrialExpiredDialogData>>(
                        dialogSettings.DialogData,
                        JsonSourceGenerationContext.Default.DictionaryStringTrialExpiredDialogData);
                }
                catch
                {
                }
            }

            // The accountId must not be null. Dictionary.TryGetValue throws ArgumentNullException
            // for a null key, and this call is outside the try.
            if (dialogDataDictionary != null && dialogDataDictionary.TryGetValue(accountId, out TrialExpiredDialogData foundData))
            {
                dialogData = foundData;
                return true;
            }

            dialogData = null;
            return false;
        }

        /// <summary>
        /// Tries to save TrialExpiredDialogData for the specified account ID by serializing to settings.
        /// </summary>
        /// <param name="accountId">The account ID to save data for.</param>
        /// <param name="dialogData">The dialog data to save.</param>
        /// <returns>True if dialog data was successfully saved, false otherwise.</returns>
        internal bool TrySaveDialogData(string accountId, TrialExpiredDialogData dialogData)
        {
            // Null or empty account IDs are rejected up front, so no entry is ever keyed by "".
            if (!string.IsNullOrEmpty(accountId))
            {
                // Any failure inside the core save, including unreadable stored JSON, is reported
                // as false rather than thrown.
                try
                {
                    // The core result is discarded. Reaching the next line without an exception is
                    // what counts as success.
                    _ = this.SaveDialogDataCore(accountId, dialogData);
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Core method to save TrialExpiredDialogData for the specified account ID using atomic read-write operations.
        /// </summary>
        /// <param name="accountId">The account ID to save data for.</param>
        /// <param name="dialogData">The dialog data to save.</param>
        /// <returns>True if the save operation was successful, false otherwise.</returns>
        private bool SaveDialogDataCore(string accountId, TrialExpiredDialogData dialogData)
        {
            // This stays false unless the repository actually invokes the callback.
            bool result = false;

            // Reading, changing and writing happen in one ReadWriteAtomic call. This keeps another
            // writer's update from being lost between the read and the write.
            this.settingsRepository.ReadWriteAtomic((ITrialExpiredDialogSettings settings) =>
            {
                Dictionary<string, TrialExpiredDialogData> dialogDataDictionary = null;

                // If the stored JSON cannot be deserialized, the exception leaves the callback
                // before DialogData is reassigned. Entries for other accounts are not replaced by
                // an empty map.
                if (settings.DialogData != null)
                {
                    dialogDataDictionary = ObjectSerializer.DeserializeFromJson<Dictionary<string, TrialExpiredDialogData>>(
                        settings.DialogData,
                        JsonSourceGenerationContext.Default.DictionaryStringTrialExpiredDialogData);
                }

                // Nothing is stored yet, or the JSON was the literal null. Either way, start a
                // fresh map.
                if (dialogDataDictionary == null)
                {
                    dialogDataDictionary = new Dictionary<string, TrialExpiredDialogData>();
                }

                // The indexer adds a new entry or overwrites an existing one for this account. A
                // null dialogData is stored as a null value, and a later read returns true with
                // null.
                dialogDataDictionary[accountId] = dialogData;

                // The whole map is rewritten, so other accounts' entries are kept. Example: stored
                // {"a":…}, saving "b" gives {"a":…,"b":…}.
                settings.DialogData = ObjectSerializer.SerializeToJson(
                    dialogDataDictionary,
                    JsonSourceGenerationContext.Default.DictionaryStringTrialExpiredDialogData);

                result = true;
            });

            return result;
        }
    }
}
