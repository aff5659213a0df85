using System;
using OfficeSuite.Settings;
using QuareFen.Wpf.Controls.Themes;
using QuareFen.Wpf.Themes;

namespace MiraLor.Settings
{
    /// <summary>
    /// Keeps the user's theme choice in the shared settings and tells when it changes there, also from
    /// another instance of the suite.
    /// </summary>
    public class ApplicationThemeStorage : IApplicationThemeStorage
    {
        private readonly ISharedSettingsRepository repository;
        private readonly IDisposable subscription;

        public ApplicationThemeStorage(ISharedSettingsRepository repository)
        {
            this.repository = repository;
            subscription = repository.SubscribeForNotifications<IApplicationThemeSettings>(_ => ApplicationThemeChanged?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler<EventArgs> ApplicationThemeChanged;

        public UserPreferenceThemeMode UserPreferenceTheme
        {
            get => repository.Read<IApplicationThemeSettings>().ApplicationTheme;
            set => repository.Write((IApplicationThemeSettings settings) => settings.ApplicationTheme = value);
        }
    }
}
