/*
 * Exposes the survey counters, dates, version and taken flag as properties that read and write a
 * shared settings repository on every access, with no local caching. The constructor subscribes to
 * repository change notifications. When a change includes SurveyAlreadyTaken, the provider raises
 * SurveyAlreadyTakenChanged and ends its subscription. Dispose also ends the subscription, so
 * after either of these the provider no longer reports changes.
 */
using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Controls.SurveyDuringUsage
{
    public class SurveyDuringUsageSettingsProvider : ISurveyDuringUsageSettingsProvider, IDisposable
    {
        private readonly ISharedSettingsRepository officeSuiteSettingsRepository;
        private IDisposable settingsSubscription;

        /// <summary>
        /// Raised with a null sender and empty args, and only from the repository change callback.
        /// </summary>
        public event EventHandler SurveyAlreadyTakenChanged;

        public SurveyDuringUsageSettingsProvider(ISharedSettingsRepository officeSuiteSettingsRepository)
        {
            this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;

            settingsSubscription = officeSuiteSettingsRepository.SubscribeForNotifications<ISurveyDuringUsageSettings>(
                OnSurveyDuringUsageSettingsChanged);
        }

        public int ProductLaunches
        {
            get => officeSuiteSettingsRepository.Read<ISurveyDuringUsageSettings>().ProductLaunches;
            // The two counters are written through ReadWriteAtomic while the other properties use
            // Write. The new value is still computed by the caller, so an increment such as
            // CloseClickCount++ reads through the getter first and then writes.
            set => officeSuiteSettingsRepository.ReadWriteAtomic(settings =>
                {
                    settings.ProductLaunches = value;
                });
        }

        public DateTime FirstLaunchDateUtc
        {
            get => officeSuiteSettingsRepository.Read<ISurveyDuringUsageSettings>().FirstLaunchDateUtc;
            set => officeSuiteSettingsRepository.Write(settings =>
                {
                    settings.FirstLaunchDateUtc = value;
                });
        }

        public bool SurveyAlreadyTaken
        {
            get => officeSuiteSettingsRepository.Read<ISurveyDuringUsageSettings>().SurveyAlreadyTaken;
            set => officeSuiteSettingsRepository.Write(settings =>
                {
                    settings.SurveyAlreadyTaken = value;
                });
        }

        public DateTime LastCloseClickDateUtc
        {
            get => officeSuiteSettingsRepository.Read<ISurveyDuringUsageSettings>().LastCloseClickDateUtc;
            set => officeSuiteSettingsRepository.Write(settings =>
                {
                    settings.LastCloseClickDateUtc = value;
                });
        }

        public int CloseClickCount
        {
            get => officeSuiteSettingsRepository.Read<ISurveyDuringUsageSettings>().CloseClickCount;
            set => officeSuiteSettingsRepository.ReadWriteAtomic(settings =>
                {
                    settings.CloseClickCount = value;
                });
        }

        public uint SurveyVersion
        {
            // Maps to CurrentSurveyVersion in the stored settings, where the property name
            // differs.
            get => officeSuiteSettingsRepository.Read<ISurveyDuringUsageSettings>().CurrentSurveyVersion;
            set => officeSuiteSettingsRepository.Write(settings =>
                {
                    settings.CurrentSurveyVersion = value;
                });
        }

        #region Dispose pattern

        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes every Dispose call after the first do nothing.
            if (!disposed)
            {
                if (disposing == true)
                {
                    // Only the managed subscription is released, and nothing is released on the
                    // finalizer path.
                    settingsSubscription?.Dispose();
                }

                disposed = true;
            }
        }

        private void OnSurveyDuringUsageSettingsChanged(IEnumerable<string> propertiesChanged)
        {
            // The callback receives the names of the changed settings properties, which are
            // matched against the nameof SurveyAlreadyTaken.
            if (propertiesChanged.Any(p => p == nameof(ISurveyDuringUsageSettings.SurveyAlreadyTaken)))
            {
                SurveyAlreadyTakenChanged?.Invoke(null, EventArgs.Empty);
                // Ends the subscription after the first SurveyAlreadyTaken change, so later
                // changes raise no further events.
                settingsSubscription.Dispose();
            }
        }

        #endregion
    }
}
