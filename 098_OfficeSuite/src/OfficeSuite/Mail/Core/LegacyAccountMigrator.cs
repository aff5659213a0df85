/*
 * Imports one account from an older local database into the current account store, then deletes
 * the old database folder. Callers are expected to call CheckIfDatabaseExists first; until it
 * runs, databaseExists is false and migration proceeds. The import reads data.dat through the
 * storage into an account context and fills in mail host data from the lookup service by address.
 * The application then creates the account and its mail data, and mail.dat settings are copied
 * into a folder named after the new account's Guid under the data directory.
 */
using System;
using System.IO;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Migrations;
using OfficeSuite.Organizer.Configuration;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
    public class LegacyAccountMigrator
    {
        private const string DatabaseDataFile = "data.dat";
        private const string DatabaseMailFile = "mail.dat";

        // needed to check whether the new database already exists
        private const string AccountsDataFileName = "accounts.dat";

        private readonly IGlobalSettings globalSettings;
        private readonly ILogger logger;
        private readonly IMailHostDataService mailHostDataService;
        private readonly LegacyAccountMigratorStorage storage;

        /// <summary>
        /// Set only by CheckIfDatabaseExists and false by default.
        /// </summary>
        private bool databaseExists;

        public LegacyAccountMigrator(
            ILogger logger,
            LegacyAccountMigratorStorage storage,
            IGlobalSettings globalSettings,
            IMailHostDataService mailHostDataService)
        {
            this.logger = logger;
            this.storage = storage;
            this.globalSettings = globalSettings;
            this.mailHostDataService = mailHostDataService;
        }

        /// <summary>
        /// This folder holds both data.dat and mail.dat, and it is the folder deleted recursively
        /// once a migration attempt ends.
        /// </summary>
        private string DataBaseFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Quarefen\\OfficeSuite\\Mail\\Data");

        public void MigrateLegacyAccount(IApplication application)
        {
            // In this branch nothing is read and the legacy folder is left in place; the delete in
            // finally belongs to the other branch.
            if (databaseExists)
            {
                logger.Log(LogType.Debug, "Legacy account migrator skipped as new database exits");
            }
            else
            {
                try
                {
                    var path = Path.Combine(DataBaseFolder, DatabaseDataFile);
                    var mailDatFilePath = Path.Combine(DataBaseFolder, DatabaseMailFile);

                    if (File.Exists(path))
                    {
                        var context = storage.GetAccountContext(path);
                        // A null context means there is no account to import; the early return
                        // still passes through finally, so the legacy folder is deleted anyway.
                        if (context == null)
                        {
                            logger.Log(LogType.Debug, "Legacy account migrator skipped as legacy database is empty");
                            return;
                        }

                        var account = application.CreateAccount();
                        // Only the first match is used; with no match the context keeps the mail
                        // host values it was read with.
                        var mailHostData = mailHostDataService.GetMailHostDataMatches(context.MailAddress).FirstOrDefault();
                        if (mailHostData != null)
                        {
                            context.MailHostData.MailHost = mailHostData.MailHost;
                            context.MailHostData.SaveSent = mailHostData.SaveSent;
                        }

                        application.CreateMailAccountData(account, context);

                        if(File.Exists(mailDatFilePath))
                        {
                            // The account has to exist first, because its Guid names the
                            // destination folder under DataDirectory.
                            storage.CopyLegacyAccountSettings(mailDatFilePath, Path.Combine(globalSettings.DataDirectory, account.Guid));
                        }
                        else
                        {
                            logger.Log(LogType.Warning, "Legacy account migrator cannot find mail.dat, legacy settings will not be imported.");
                        }
                    }
                    else
                    {
                        logger.Log(LogType.Warning, "Legacy account migrator skipped as legacy data.dat is not found.");
                    }
                }
                catch (Exception e)
                {
                    // Any failure is logged and swallowed, so the caller does not see an exception
                    // from the import.
                    logger.Log(LogType.Warning, "Legacy account migrator failed reading legacy account data");
                    logger.LogException(e);
                }
                finally
                {
                    try
                    {
                        // This runs whatever happened above, including a missing data.dat or an
                        // empty database, so a failed import leaves no legacy data to retry with;
                        // a failed delete is only logged.
                        Directory.Delete(DataBaseFolder, true);
                    }
                    catch (Exception e)
                    {
                        logger.Log(LogType.Warning, "Legacy account migrator deletion of old DB folder failed");
                        logger.LogException(e);
                    }
                }
            }
        }

        public void CheckIfDatabaseExists()
        {
            databaseExists = File.Exists(Path.Combine(globalSettings.DataDirectory, AccountsDataFileName));
        }
    }
}
