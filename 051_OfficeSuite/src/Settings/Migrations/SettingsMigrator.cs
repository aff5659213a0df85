using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using System;
using System.Linq;
using QuareFen.Logging;
using System.Collections.Generic;

namespace OfficeSuite.Settings.Migrations
{
    /// <summary>
    /// Runs each pending migration once across processes sharing a file name. Subclasses report
    /// whether old data is still present to migrate from.
    /// </summary>
    public abstract class SettingsMigrator : ISettingsMigrator
    {
        private readonly IEnumerable<IMigrationDefinition> migrationDefinitions;

        protected SettingsMigrator(IEnumerable<IMigrationDefinition>  migrationDefinitions)
        {
            this.migrationDefinitions = migrationDefinitions;
        }

        /// <summary>
        /// Max throws InvalidOperationException on an empty list, so at least one definition is
        /// required.
        /// </summary>
        private int LatestVersion => migrationDefinitions.Max(m => m.Version);

        public void MigrateSettingsIfNecessary(ISettingsRepository settingsRepository, CancellationToken cancellationToken)
        {
            // With nothing to migrate from, only raise the stored version to the latest so later
            // runs skip every migration. A stored version at or above the latest is left as it is.
            if (!DoesMigrationSourceExists())
            {
                var migrationInfo = settingsRepository.Read<ISettingsMigrationInfo>(DataLoadingMode.FromDisk);
                if (migrationInfo.Version < LatestVersion)
                {
                    migrationInfo.Version = LatestVersion;
                    settingsRepository.Write(migrationInfo);
                }

                return;
            }

            MigrateSettingsIfNecessaryInternal(settingsRepository, cancellationToken);
        }

        private void MigrateSettingsIfNecessaryInternal(ISettingsRepository settingsRepository, CancellationToken cancellationToken)
        {
            var migrationInfo = settingsRepository.Read<ISettingsMigrationInfo>(DataLoadingMode.FromDisk);

            // This is a lazy query over the captured migrationInfo, re-evaluated by Any and again
            // by foreach. Example: stored version 2 with definitions 1 to 4 runs 3, then 4.
            var availableMigrations = migrationDefinitions
                .Where(m => m.Version > migrationInfo.Version)
                .OrderBy(m => m.Version)
                .Select(m => m.Migration);

            if (availableMigrations.Any())
            {
                // signal cancellation was requested on foreground thread while background
                // thread is doing the migration to prevent concurrent access on the same keys
                cancellationToken.ThrowIfCancellationRequested();

                // The "Local\" prefix scopes the mutex to the current session. Other processes
                // migrating the same file in that session wait here.
                using (var mutex = new Mutex(false, GetMigrationMutexName(settingsRepository.FileName)))
                {
                    try
                    {
                        // An AbandonedMutexException still grants ownership, so execution carries
                        // on as owner.
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                    }

                    if (!DoesMigrationSourceExists())
                    {
                        // when source file doesn't exist it indicates that at least one process already
                        // went through the migration so our in-memory data is obsolete
                        mutex.ReleaseMutex();
                        return;
                    }

                    try
                    {
                        // store initial version to detect external changes on disk
                        var initialMigrationInfoVersion = migrationInfo.Version;
                        migrationInfo = settingsRepository.Read<ISettingsMigrationInfo>(DataLoadingMode.FromDisk);

                        // signal cancellation was requested on foreground thread while background
                        // thread is doing the migration to prevent concurrent access on the same keys
                        cancellationToken.ThrowIfCancellationRequested();

                        // verify the migration info version hasn't been changed in the meantime by different process
                        if (initialMigrationInfoVersion == migrationInfo.Version)
                        {
                            Log.WriteRelease("SettingsMigrator", $"Migrating settings from version {migrationInfo.Version} to version {LatestVersion}, FileName: {settingsRepository.FileName}");
                            // A failing migration is logged and skipped, and the rest still run.
                            // The version is then set to the latest anyway, so the failed step is
                            // not retried.
                            foreach (var availableMigration in availableMigrations)
                            {
                                // signal cancellation was requested on foreground thread while background
                                // thread is doing the migration to prevent concurrent access on the same keys
                                cancellationToken.ThrowIfCancellationRequested();
                                try
                                {
                                    OnMigrationExecuting(availableMigration);

                                    availableMigration.Execute(settingsRepository);
                                }
                                catch (Exception e)
                                {
                                    Log.WriteError(nameof(SettingsMigrator), e.ToString());
                                }
                            }

                            Log.WriteRelease(nameof(SettingsMigrator), "Migration completed");

                            migrationInfo.Version = LatestVersion;
                            settingsRepository.Write(migrationInfo);
                        }
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }

        /// <summary>
        /// Called before each migration. An exception here is caught like a migration failure and
        /// that migration is skipped.
        /// </summary>
        protected virtual void OnMigrationExecuting(ISettingsMigration settingsMigration)
        {
        }

        /// <summary>
        /// Names are cut to 256 characters, so file names sharing their first 243 characters share
        /// one mutex.
        /// </summary>
        private static string GetMigrationMutexName(string fileName)
        {
            var mutexName = @"Local\sett-migrate-mutex-" + fileName;
            if (mutexName.Length > 256)
            {
                mutexName = mutexName.Substring(0, 256);
            }

            return mutexName;
        }

        /// <summary>
        /// Checked before locking and again under the mutex, because another process may have
        /// finished migrating meanwhile.
        /// </summary>
        protected abstract bool DoesMigrationSourceExists();
    }
}
