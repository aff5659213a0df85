using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using OfficeSuite.Settings;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Controls.Popups.Helpers;

namespace MiraLor.Settings
{
    /// <summary>
    /// Keeps each info popup's state by its name in the shared settings: all of them in
    /// IInfoPopupSettings.InfoPopups, as one JSON object of popup name to state number.
    /// </summary>
    public class InfoPopupSettingsService : IPopupSettingsService
    {
        private readonly ISharedSettingsRepository settingsRepository;

        public InfoPopupSettingsService(ISharedSettingsRepository settingsRepository)
        {
            this.settingsRepository = settingsRepository;
        }

        /// <summary>
        /// A popup never saved, or stored settings that can't be read, read as Unseen.
        /// </summary>
        public InfoPopupState ReadPopupState(string popupName)
        {
            var popups = ReadPopups(settingsRepository.Read<IInfoPopupSettings>().InfoPopups);
            return popups.TryGetValue(popupName, out int state) ? (InfoPopupState)state : InfoPopupState.Unseen;
        }

        public Task SavePopupState(string popupName, InfoPopupState infoPopupState)
        {
            if (string.IsNullOrEmpty(popupName))
            {
                throw new ArgumentNullException(nameof(popupName));
            }

            settingsRepository.ReadWriteAtomic((IInfoPopupSettings settings) =>
            {
                var popups = ReadPopups(settings.InfoPopups);
                popups[popupName] = (int)infoPopupState;
                settings.InfoPopups = JsonSerializer.Serialize(popups);
            });
            return Task.CompletedTask;
        }

        private static Dictionary<string, int> ReadPopups(string infoPopups)
        {
            if (string.IsNullOrEmpty(infoPopups))
            {
                return new Dictionary<string, int>();
            }

            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, int>>(infoPopups) ?? new Dictionary<string, int>();
            }
            catch (JsonException)
            {
                return new Dictionary<string, int>();
            }
        }
    }
}
