using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.Settings;
using Newtonsoft.Json;
using OfficeSuite.Settings;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls.Dialogs.Trial.TrialAvailability
{
    /// <summary>
    /// The trial availability cache of <see cref="WpfTrialAvailability"/>, kept in the application's
    /// settings (<see cref="ITrialAvailabilitiesSettings"/>): the account it was read for, when, and
    /// each in-app's availability as JSON. It asks for a refresh for another account, or once a day.
    /// </summary>
    public class WpfTrialAvailabilitySettings : ITrialAvailabilityCache
    {
        private static readonly TimeSpan RefreshInterval = TimeSpan.FromDays(1);

        private readonly ISettingsRepository repository;

        public WpfTrialAvailabilitySettings(IApplicationSettingsRepository repository)
        {
            this.repository = repository;
        }

        public bool HasData => GetTrialAvailabilities().Count > 0;

        public IReadOnlyList<InAppTrialAvailabilitySettings> GetTrialAvailabilities()
        {
            string json = Read().InAppsTrialAvailabilities;

            return string.IsNullOrEmpty(json)
                ? new List<InAppTrialAvailabilitySettings>()
                : JsonConvert.DeserializeObject<List<InAppTrialAvailabilitySettings>>(json);
        }

        public void Save(string accountId, Dictionary<string, InAppTrialStatus> inAppTrialStatuses) =>
            repository.Write(settings =>
            {
                settings.Id = accountId;
                settings.LastRefreshUtc = DateTime.UtcNow;
                settings.InAppsTrialAvailabilities = JsonConvert.SerializeObject(inAppTrialStatuses
                    .Select(status => new InAppTrialAvailabilitySettings
                    {
                        InApp = status.Key,
                        IsTrialAvailable = status.Value.IsAvailable,
                        IsTrialConsumed = status.Value.IsConsumed
                    })
                    .ToList());
            });

        public bool ShouldRefresh(string currentAccountId)
        {
            ITrialAvailabilitiesSettings settings = Read();

            return !HasData
                   || settings.Id != currentAccountId
                   || DateTime.UtcNow - settings.LastRefreshUtc > RefreshInterval;
        }

        public void Clear() =>
            repository.Write(settings =>
            {
                settings.Id = null;
                settings.LastRefreshUtc = DateTime.MinValue;
                settings.InAppsTrialAvailabilities = null;
            });

        public string GetUser() => Read().Id;

        private ITrialAvailabilitiesSettings Read() => repository.Read<ITrialAvailabilitiesSettings>();
    }
}
