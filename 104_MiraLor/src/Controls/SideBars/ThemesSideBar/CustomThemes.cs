/*
 * Caches custom theme names kept as one serialized string in the theme settings. The Themes getter
 * reads and deserializes the settings only while the cache is marked invalid, and the setter
 * serializes the list to JSON and writes it back. A settings subscription made in the constructor
 * clears that flag on every change and raises ThemesChanged only when CustomThemes changed.
 * Dispose ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using OfficeSuite.Settings;
using QuareFen.Serialization;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    internal class CustomThemes : IDisposable
    {
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly IDisposable propertiesChangedSubscription;

        private IEnumerable<string> themes;
        bool isCacheValid;

        public event EventHandler<EventArgs> ThemesChanged;

        public IEnumerable<string> Themes
        {
            get
            {
                if (!this.isCacheValid)
                {
                    IThemeSettings themeSettings = this.ReadThemeSettings();

                    // A null settings object or an empty string gives an empty sequence without
                    // deserializing.
                    this.themes = !string.IsNullOrEmpty(themeSettings?.CustomThemes) ?
                        ObjectSerializer.DeserializeFromStringEnumerable(themeSettings.CustomThemes) : Enumerable.Empty<string>();

                    this.isCacheValid = true;
                }

                return this.themes;
            }
            set
            {
                IThemeSettings themeSettings = this.ReadThemeSettings();
                // A null value is stored as null, which the getter later reads back as an empty
                // sequence.
                themeSettings.CustomThemes = value != null ? ObjectSerializer.SerializeToJson(value) : null;

                this.applicationSettingsRepository.Write(themeSettings);

                this.themes = value;
            }
        }

        public CustomThemes(IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;

            this.propertiesChangedSubscription = applicationSettingsRepository.SubscribeForNotifications<IThemeSettings>(this.OnPropertiesChanged, SynchronizationContext.Current);
        }


        public void Dispose()
        {
            propertiesChangedSubscription.Dispose();
        }

        private IThemeSettings ReadThemeSettings()
        {
            return this.applicationSettingsRepository.Read<IThemeSettings>();
        }

        private void OnPropertiesChanged(IEnumerable<string> propertiesChanged)
        {
            // Any IThemeSettings change clears the flag, so the next read reloads from the
            // repository.
            this.isCacheValid = false;

            if (propertiesChanged.Any(p => p == nameof(IThemeSettings.CustomThemes)))
            {
                this.ThemesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
