/*
 * Manages the on-disk databases of the application and of each account: it runs schema migrations,
 * removes outdated or unwanted store files, and deletes an account's whole data folder. Migration
 * services are created for each call from the shared connection provider, logger and file
 * provider, and their results are gathered into one list in a fixed order. Each single store file
 * is removed along the same path: the file provider turns an account, context type and optional
 * schema into a file name, the file is deleted with retries, and then its "-shm" and "-wal"
 * companions are deleted the same way. Failed deletes are reported through telemetry or the
 * logger, not thrown.
 */
using QuareFen.FaultHandling;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
    internal class StorageManager : IStorageManager
    {
        #region Private Properties

        private readonly IDbConnectionProvider connectionProvider;

        private readonly IGlobalSettings settings;

        private readonly ILogger logger;

        private readonly IStorageFileProvider storageFileProvider;

        private readonly IStorageVersioningProvider storageVersioningProvider;

        private readonly ITelemetry telemetry;

        /// <summary>
        /// Suffixes appended to a store's full file name, so removing "x.db" also removes
        /// "x.db-shm" and "x.db-wal"; without them those companion files would stay next to a
        /// removed store.
        /// </summary>
        private readonly string[] transactionFileExtensions = new[] { "-shm", "-wal" };


        #endregion Private Properties

        #region Constructor

        public StorageManager(ILogger logger, IDbConnectionProvider connectionProvider, IGlobalSettings settings, IStorageFileProvider storageFileProvider, IStorageVersioningProvider storageVersioningProvider, ITelemetry telemetry)
        {
            this.logger = logger;
            this.connectionProvider = connectionProvider;
            this.settings = settings;
            this.storageFileProvider = storageFileProvider;
            this.storageVersioningProvider = storageVersioningProvider;
            this.telemetry = telemetry;
        }

        #endregion Constructor

        #region Public Implementation

        /// <summary>
        /// Migrates the application storage to the latest version.
        /// </summary>
        /// <remarks>
        /// No account is provided in this migration.
        /// So, not pass a ICurrentAccountHolder instance.
        /// The migration must execute operations using nullable account, in case the operation analyses account info it must be removed to breake the dependency.
        /// </remarks>
        public IEnumerable<MigrationResult> MigrateApplicationStorage()
        {
            List<MigrationResult> migrationResult = new();
            // The account argument is null here, as the remarks require, because the application
            // store belongs to no account.
            ApplicationStoreMigrationService migrationService = new(null, connectionProvider, logger, storageFileProvider);
            migrationResult.AddRange(migrationService.MigrateToLatest());

            return migrationResult;
        }

        /// <summary>
        /// Prepares the account folder, drops store files whose schema versions are too old, then
        /// migrates each of the account's seven stores to its latest version; the returned list
        /// holds their results in the order the services run, settings first and the contacts index
        /// last.
        /// </summary>
        public IEnumerable<MigrationResult> MigrateAccountStorage(Account account)
        {
            List<MigrationResult> migrationResults = new();

            // A new account's stores are made in its folder, which the first migration creates.
            System.IO.Directory.CreateDirectory(storageFileProvider.GetFolderFullPath(account));
            // Runs before any migration, so every service below sees the store files as they are
            // after the outdated versions have been removed.
            DeleteAccountDatabaseFilesIfNeeded(account);

            AccountSettingsStoreMigrationService settingsMigrationService = new(account, connectionProvider, logger, storageFileProvider);
            migrationResults.AddRange(settingsMigrationService.MigrateToLatest());

            MailAccountStoreMigrationService mailAccountStoreMigrationService = new(account, connectionProvider, logger, storageFileProvider);
            migrationResults.AddRange(mailAccountStoreMigrationService.MigrateToLatest());

            CalendarAccountStoreMigrationService calendarAccountStoreMigrationService = new(account, connectionProvider, logger, storageFileProvider);
            migrationResults.AddRange(calendarAccountStoreMigrationService.MigrateToLatest());

            CalendarAccountIndexStoreMigrationService calendarAccountIndexStoreMigrationService = new(account, connectionProvider, logger, storageFileProvider);
            migrationResults.AddRange(calendarAccountIndexStoreMigrationService.MigrateToLatest());

            ContactsAccountStoreMigrationService contactAccountStoreMigrationService = new(account, connectionProvider, logger, storageFileProvider);
            migrationResults.AddRange(contactAccountStoreMigrationService.MigrateToLatest());

            MailAccountIndexMigrationService mailAccountIndexStoreMigrationService = new(account, connectionProvider, logger, storageFileProvider);
            migrationResults.AddRange(mailAccountIndexStoreMigrationService.MigrateToLatest());

            ContactsAccountIndexStoreMigrationService contactAccountIndexStoreMigrationService = new(account, connectionProvider, logger, storageFileProvider);
            migrationResults.AddRange(contactAccountIndexStoreMigrationService.MigrateToLatest());

            return migrationResults;
        }

        private void EnsureDbFilesAreNotInUse()
        {
        }

        /// <summary>
        /// Deletes the account's whole data folder, retrying while its files are busy; nothing is
        /// thrown to the caller, and a folder that doesn't exist is left alone.
        /// </summary>
        public async Task DeleteAccountStorageAsync(Account account)
        {
            EnsureDbFilesAreNotInUse();

            // Starts empty so the warning below can still be logged when GetFolderFullPath itself
            // throws.
            string accountDataDirectory = string.Empty;
            try
            {
                accountDataDirectory = storageFileProvider.GetFolderFullPath(account);

                if (Directory.Exists(accountDataDirectory))
                {
                    // Task.Run moves the blocking retry loop, which can sleep for up to five
                    // minutes, off the caller's thread.
                    await Task.Run(() => WaitUntilDirectoryIsDeleted(accountDataDirectory));
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here as a warning, including a DirectoryNotFoundException
                // from the delete loop; account?.Id keeps the log call from failing on a null
                // account.
                logger.LogWarn($"StorageManager.DeleteAccountStorage: Could not delete account directory '{accountDataDirectory}', account Id={account?.Id}. Reason: {ex.Message}");
            }
        }

        /// <summary>
        /// Removes only store files whose recorded schema version falls in the range set for them:
        /// both mail store schemas at versions 1 to 16, and the mail index at 1 to 18, while a
        /// version of 0 or below leaves the file untouched. For example, a mail index at version 18
        /// is deleted and one at 19 is kept.
        /// </summary>
        public void DeleteAccountDatabaseFilesIfNeeded(Account account)
        {
            EnsureDbFilesAreNotInUse();

            int mailStoreVersion = storageVersioningProvider.GetAccountStoreVersion(account, DbContextType.MailAccountStore, "main");
            if (mailStoreVersion > 0 && mailStoreVersion <= 16)
            {
                DeleteAccountDatabaseFileForSchema(account, DbContextType.MailAccountStore, "main");
            }

            int mailStoreContentVersion = storageVersioningProvider.GetAccountStoreVersion(account, DbContextType.MailAccountStore, "part_content");
            if (mailStoreContentVersion > 0 && mailStoreContentVersion <= 16)
            {
                DeleteAccountDatabaseFileForSchema(account, DbContextType.MailAccountStore, "part_content");
            }

            int accountStore = storageVersioningProvider.GetAccountStoreVersion(account, DbContextType.MailAccountIndexStore, "main");
            if (accountStore > 0 && accountStore <= 18)
            {
                DeleteAccountDatabaseFileForSchema(account, DbContextType.MailAccountIndexStore, "main");
            }
        }

        /// <summary>
        /// Resolves the file for one schema of a store and deletes it and its transaction
        /// companions; each delete retries and fails on its own, so a busy companion doesn't stop
        /// the others.
        /// </summary>
        private void DeleteAccountDatabaseFileForSchema(Account account, DbContextType dbContextType, string schema)
        {
            string accountFileName = storageFileProvider.GetAccountStoreFileName(account, dbContextType, schema);
            RetryDeleteFile(accountFileName);

            DeleteTransactionFiles(accountFileName);
        }

        private void DeleteTransactionFiles(string path)
        {
            foreach (var extension in transactionFileExtensions)
            {
                RetryDeleteFile(path + extension);
            }
        }

        /// <summary>
        /// Uses the file-name overload without a schema, so it deletes whatever single file the
        /// provider returns for the mail index store.
        /// </summary>
        private void DeleteMailAccountIndexDatabase(Account account)
        {
            EnsureDbFilesAreNotInUse();
            string indexStoreFileName = storageFileProvider.GetAccountStoreFileName(account, DbContextType.MailAccountIndexStore);
            RetryDeleteFile(indexStoreFileName);

            DeleteTransactionFiles(indexStoreFileName);
        }

        /// <summary>
        /// Removes both schemas of the mail store and then the mail index; each file is tried
        /// independently and failures are only reported, so some files may still exist when it
        /// returns.
        /// </summary>
        public void DeleteAccountMailStorage(Account account)
        {
            EnsureDbFilesAreNotInUse();

            DeleteAccountDatabaseFileForSchema(account, DbContextType.MailAccountStore, "main");

            DeleteAccountDatabaseFileForSchema(account, DbContextType.MailAccountStore, "part_content");

            DeleteMailAccountIndexDatabase(account);
        }

        public void DeleteAccountCalendarStorage(Account account)
        {
            EnsureDbFilesAreNotInUse();

            DeleteAccountDatabaseFileForSchema(account, DbContextType.CalendarAccountStore, "main");

            DeleteAccountIndexDatabase(account, DbContextType.CalendarAccountIndexStore);
        }

        public void DeleteAccountContactsStorage(Account account)
        {
            EnsureDbFilesAreNotInUse();

            DeleteAccountDatabaseFileForSchema(account, DbContextType.ContactsAccountStore, "main");

            DeleteAccountIndexDatabase(account, DbContextType.ContactsAccountIndexStore);
        }

        /// <summary>
        /// Same steps as DeleteMailAccountIndexDatabase for any index store type passed in; its
        /// callers run EnsureDbFilesAreNotInUse themselves before calling it.
        /// </summary>
        private void DeleteAccountIndexDatabase(Account account, DbContextType indexStore)
        {
            string indexStoreFileName = storageFileProvider.GetAccountStoreFileName(account, indexStore);
            RetryDeleteFile(indexStoreFileName);

            DeleteTransactionFiles(indexStoreFileName);
        }

        /// <summary>
        /// Hands File.Delete to the retry policy with jittered delays built from a 5 ms initial
        /// delay and a 30 ms maximum, the 5000 being passed as the backoff's timeout argument; if
        /// the policy gives up, the exception is swallowed and a warning with only the file name,
        /// not its folder, goes to telemetry.
        /// </summary>
        private void RetryDeleteFile(string path)
        {
            var initialDelay = TimeSpan.FromMilliseconds(5);
            var max = TimeSpan.FromMilliseconds(30);
            var timeout = 5000;
            var delays = Backoff.AwsDecorrelatedJitterBackoff(initialDelay, max, timeout);
            try
            {
                Policy.Retry(cancellationToken => File.Delete(path), delays);
            }
            catch
            {
                telemetry.SendMessage($"Failed to delete file '{Path.GetFileName(path)}'.", SeverityLevel.Warning);
            }
        }

        /// <summary>
        /// Retries a recursive delete every 10 ms until it succeeds or five minutes have passed
        /// since the call began; running out of time returns quietly with the folder still present.
        /// </summary>
        private void WaitUntilDirectoryIsDeleted(string directoryPath)
        {
            var now = DateTime.Now;

            DirectoryInfo directory = new DirectoryInfo(directoryPath);
            if (directory.Exists)
            {
                using (new PerformanceMonitor(logger, $"{nameof(StorageManager)}: {nameof(WaitUntilDirectoryIsDeleted)} '{directoryPath}'."))
                {
                    do
                    {
                        bool wasDirectoryDeleted = false;
                        try
                        {
                            // An IOException such as a locked file is caught and retried, while
                            // DirectoryNotFoundException and non-IO errors such as
                            // UnauthorizedAccessException escape to the caller.
                            Directory.Delete(directoryPath, recursive: true);
                            wasDirectoryDeleted = true;
                        }
                        catch (IOException ex) when (!(ex is DirectoryNotFoundException))
                        {
                            // Keep retrying after 10 milliseconds...
                        }

                        if (wasDirectoryDeleted)
                        {
                            break;
                        }

                        Thread.Sleep(10);
                    }
                    while (now.AddMinutes(5) >= DateTime.Now); //give a 5 minutes timeout for a directory to be deleted
                }
            }
        }

        private void WaitUntilFileIsUnlocked(string fileName)
        {
            var now = DateTime.Now;

            FileInfo file = new FileInfo(fileName);
            if (file.Exists)
            {
                using (new PerformanceMonitor(logger, $"{nameof(StorageManager)}: {nameof(WaitUntilFileIsUnlocked)} '{fileName}'."))
                {
                    do
                    {
                        bool isFileUnlocked = false;
                        try
                        {
                            using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite))
                            {
                            }
                        }
                        catch (IOException ex) when (!(ex is FileNotFoundException) && !(ex is DirectoryNotFoundException))
                        {
                            logger.LogError(ex);
                            isFileUnlocked = true;
                        }

                        if (!isFileUnlocked)
                        {
                            break;
                        }

                        Thread.Sleep(10);
                    }
                    while (now.AddMinutes(5) >= DateTime.Now); //give a 5 minutes timeout for a file to be unlocked
                }
            }
        }
        #endregion Public Implementation
    }
}
