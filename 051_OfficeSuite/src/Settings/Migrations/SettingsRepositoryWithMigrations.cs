/*
 * Wraps a SettingsRepository so that a settings migration is attempted before the wrapped store is
 * used. The constructor creates the inner repository, hooks its error, write-threshold and
 * statistics events to logging and telemetry, then runs the given migrator once with the inner
 * repository and a token it owns. Load and store members wait on a completion event that is set
 * whether migration succeeds, fails or is skipped, then forward; SubscribeForValueChanges forwards
 * without waiting. Dispose cancels the token before tearing anything down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using QuareFen.Logging;
using QuareFen.Telemetry;
using QuareFen.Core.Contracts;
using QuareFen.Threading;

namespace OfficeSuite.Settings.Migrations
{
    public class SettingsRepositoryWithMigrations : ISettingsRepository, IDisposable
    {
        /// <summary>
        /// Its token goes to the migrator and Dispose cancels it, so a migrator that checks the
        /// token stops with OperationCanceledException.
        /// </summary>
        private readonly CancellationTokenSource migrationCancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Starts unset and is set once, in the finally of MigrateSharedSettingsIfNecessary; the
        /// load and store members block on it.
        /// </summary>
        private readonly ManualResetEventSlim migrationCompletedEvent = new ManualResetEventSlim(false);
        private readonly ISettingsMigrator settingsMigrator;
        private readonly SettingsRepository settingsRepository;
        private bool disposedValue;

        public SettingsRepositoryWithMigrations(string fileName, ISettingsMigrator settingsMigrator, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
        {
            FileName = fileName;

            settingsRepository = new SettingsRepository(fileName, true, crossProcessEventHandlerFactory);
            // Handlers are attached before the migration runs, so events the inner repository
            // raises during migration are already handled.
            settingsRepository.Error += OfficeSuiteSettingsRepository_Error;
            settingsRepository.WriteThresholdReached += SettingsRepository_WriteThresholdReached;
            settingsRepository.KeyWriteStatisticsError += SettingsRepository_KeyWriteStatisticsError;

            this.settingsMigrator = settingsMigrator;

            // update new schema
            MigrateSharedSettingsIfNecessary();
        }

        public string FileName { get; }

        private void OfficeSuiteSettingsRepository_Error(object sender, LocalStorageErrorEventArgs e)
        {
            Log.WriteError(nameof(SharedSettingsRepository), $"LocalStorage error has occurred: {e.Exception}");
        }

        private void SettingsRepository_WriteThresholdReached(object sender, IReadOnlyList<Key> e)
        {
            // Each key becomes Category.Name, one per line; keys General.Theme and Editor.Font
            // give General.Theme, a newline, then Editor.Font.
            var keys = string.Join(Environment.NewLine, e.Select(key => key.Category + "." + key.Name).ToList());
            MsTelemetry.Instance.SendEvent("SettingsWriteThresholdReached", new Dictionary<string, object> { { "Keys", keys } });
        }

        private void SettingsRepository_KeyWriteStatisticsError(object sender, LocalStorageErrorEventArgs e)
        {
            Log.WriteError(nameof(SharedSettingsRepository), $"LocalStorage error has occurred while gathering write statistics: {e.Exception}");
        }

        private void MigrateSharedSettingsIfNecessary()
        {
            try
            {
                // settingsMigrator may be null; the null-conditional call then skips migration and
                // the finally block still sets the event.
                settingsMigrator?.MigrateSettingsIfNecessary(settingsRepository, migrationCancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                // Any exception from the migrator is logged and swallowed, so construction
                // completes and the repository is used as it stands on disk.
                Log.WriteError(nameof(SharedSettingsRepository), $"Migration failed: {e}");
            }
            finally
            {
                // Set in finally so waiting callers are released after success, failure or a null
                // migrator.
                migrationCompletedEvent.Set();
            }
        }

        protected void EnsureMigrationsHasCompleted()
        {
            // An ObjectDisposedException from the event after Dispose is ignored, so the call
            // still falls through to the inner repository.
            try
            {
                // The constructor's migration attempt has set the event by the time construction
                // returns, so this check normally skips Wait.
                if (!migrationCompletedEvent.IsSet)
                {
                    migrationCompletedEvent.Wait();
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public IDisposable SubscribeForValueChanges(string name, Action<IEnumerable<string>> keyNamesChangedAction, SynchronizationContext observeOnSynchronizationContext = null)
        {
            // Forwards straight away, without waiting for the migration to complete.
            return settingsRepository.SubscribeForValueChanges(name, keyNamesChangedAction, observeOnSynchronizationContext);
        }

        public TSettings Load<TSettings>(ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            EnsureMigrationsHasCompleted();

            return settingsRepository.Load(settingsFactory);
        }

        public TSettings Load<TSettings>(ISettingsFactory<TSettings> settingsFactory, DataLoadingMode dataLoadingMode)
            where TSettings : ISettings
        {
            EnsureMigrationsHasCompleted();

            return settingsRepository.Load(settingsFactory, dataLoadingMode);
        }

        public void LoadAndStoreAtomic<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            EnsureMigrationsHasCompleted();

            settingsRepository.LoadAndStoreAtomic(action, settingsFactory);
        }

        public void LoadAndStore<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            EnsureMigrationsHasCompleted();

            settingsRepository.LoadAndStore(action, settingsFactory);
        }

        public void LoadAndStore<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory,
            DataLoadingMode dataLoadingMode) where TSettings : ISettings
        {
            EnsureMigrationsHasCompleted();

            settingsRepository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public void Store<TSettings>(TSettings settings, ISettingsFactory<TSettings> settingsFactory)
            where TSettings : ISettings
        {
            EnsureMigrationsHasCompleted();

            settingsRepository.Store(settings, settingsFactory);
        }

        public void StoreValue<T>(Key key, T value)
        {
            EnsureMigrationsHasCompleted();

            settingsRepository.StoreValue(key, value);
        }

        public bool TryLoadValue<T>(Key key, out T value)
        {
            EnsureMigrationsHasCompleted();

            return settingsRepository.TryLoadValue(key, out value);
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated calls no-ops; managed members are released only when
            // disposing is true.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // signal to the running thread to stop because it can't keep
                    // the connection open indefinitely
                    migrationCancellationTokenSource.Cancel();

                    // Cancellation comes first and the token source is disposed after it, because
                    // Cancel on a disposed source throws ObjectDisposedException.
                    settingsRepository.Dispose();

                    migrationCancellationTokenSource.Dispose();
                    migrationCompletedEvent.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
