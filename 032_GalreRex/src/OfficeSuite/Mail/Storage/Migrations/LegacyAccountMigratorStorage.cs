/*
 * Pulls account data out of legacy SQLite databases so it can be carried into the newer mail
 * storage. GetAccountContext opens a password-protected data database and turns its first Account
 * row into a CreateMailAccountContext. The password is a key kept in the current user's registry
 * and unprotected with DPAPI. CopyLegacyAccountSettings reads the AccountSetting rows of a legacy
 * mail database into a dictionary and closes that database. It then inserts the two signature
 * settings, under their new names, into the account's main database. Each public method opens and
 * closes its own connections, and neither depends on the other being called first.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Storage;

namespace OfficeSuite.Mail.Storage.Migrations
{
    public class LegacyAccountMigratorStorage
    {
        /// <summary>
        /// Registry location and value name where ReadPassword finds the protected database key.
        /// </summary>
        private const string OfficeSuiteRegistryKey = @"HKEY_CURRENT_USER\SOFTWARE\QuareFen\OfficeSuite";
        private const string MailPasswordRegistryValueName = "mailAccountsKey";

        protected readonly ILogger logger;

        private readonly SQLiteConnectionStringProvider connectionStringProvider;

        public LegacyAccountMigratorStorage(ILogger logger, SQLiteConnectionStringProvider connectionStringProvider)
        {
            this.logger = logger;
            this.connectionStringProvider = connectionStringProvider;
        }

        /// <summary>
        /// Returns null when the value is missing or is not a byte array; Registry.GetValue also
        /// returns null when the key itself does not exist. Otherwise the bytes are unprotected
        /// with DPAPI in LocalMachine scope and read as a Guid. The Guid constructor needs exactly
        /// 16 decrypted bytes and throws ArgumentException otherwise, and a CryptographicException
        /// from Unprotect is not caught here.
        /// </summary>
        private Guid? ReadPassword()
        {
            var existingPassword = Registry.GetValue(OfficeSuiteRegistryKey, MailPasswordRegistryValueName, null);

            if (!(existingPassword is byte[] encryptedPassword))
            {
                return null;
            }

            var decryptedPassword = ProtectedData.Unprotect(encryptedPassword, null, DataProtectionScope.LocalMachine);

            return new Guid(decryptedPassword);
        }

        public CreateMailAccountContext GetAccountContext(string dataDbFile)
        {
            CreateMailAccountContext result = null;

            // The key is appended as a Password entry. A Guid interpolates in its 36-character
            // hyphenated form, and a null Guid? interpolates as empty text.
            var conn = new SQLiteConnection { ConnectionString = $"{this.connectionStringProvider.GetConnectionString(dataDbFile, new DbConnectionParams())};Password={ReadPassword()}" };

            using (conn)
            {
                conn.Open();

                const string sql = "SELECT * FROM Account";

                try
                {
                    using (var command = new SQLiteCommand(sql, conn))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            // Only the first row is read; an empty Account table leaves result
                            // null, and that null is what the method returns.
                            if (reader.Read())
                            {
                                // Text columns use "as string", so NULLs become null. AccountType,
                                // both ports and both secure-connection options are unboxed from
                                // long and throw InvalidCastException when NULL. SupportsOAuth is
                                // true only when RefreshToken holds a non-empty string, and
                                // OAuthResult.Code is filled from the AccessToken column.
                                result = new CreateMailAccountContext
                                {
                                    DisplayName = reader["DisplayName"] as string,
                                    MailAddress = reader["EmailAddress"] as string,
                                    IncomingUsername = reader["IncomingUsername"] as string,
                                    IncomingPassword = reader["IncomingPassword"] as string,
                                    OutgoingPassword = reader["OutgoingPassword"] as string,
                                    OutgoingUsername = reader["OutgoingUsername"] as string,
                                    MailHostData = new MailHostData
                                    {
                                        AccountType = (MailAccountType)(long)reader["AccountType"],
                                        IncomingServerAddress = reader["IncomingServerAddress"] as string,
                                        IncomingServerPort = (int)(long)reader["IncomingServerPort"],
                                        IncomingSecureConnection = (MailSecureSocketOptions)(long)reader["IncomingSecureConnection"],
                                        OutgoingServerAddress = reader["OutgoingServerAddress"] as string,
                                        OutgoingServerPort = (int)(long)reader["OutgoingServerPort"],
                                        OutgoingSecureConnection = (MailSecureSocketOptions)(long)reader["OutgoingSecureConnection"],

                                        SupportsOAuth = !string.IsNullOrEmpty(reader["RefreshToken"] as string)
                                    },
                                    OAuthResult = new OAuth2.OAuthResult
                                    {
                                        RefreshToken = reader["RefreshToken"] as string,
                                        Code = reader["AccessToken"] as string
                                    }
                                };
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when reading throws; the using block then disposes the connection.
                    conn.Close();
                }
            }

            return result;
        }

        public void CopyLegacyAccountSettings(string legacyMailDbFile, string databaseFolder)
        {
            // Settings are gathered in memory so the legacy database is closed before the target
            // opens; this method never has both open at once.
            var accountSettings = new Dictionary<string, string>();

            var sourceConn = new SQLiteConnection { ConnectionString = this.connectionStringProvider.GetConnectionString(legacyMailDbFile, new DbConnectionParams()) };

            using (sourceConn)
            {
                sourceConn.Open();

                try
                {
                    using (var sourceCommand = new SQLiteCommand("SELECT * FROM AccountSetting", sourceConn))
                    {
                        using (var sourceSettingReader = sourceCommand.ExecuteReader())
                        {
                            while (sourceSettingReader.Read())
                            {
                                var key = (sourceSettingReader["Key"]) as string;

                                // Rows with a null or empty key are skipped, and for a repeated
                                // key the first row read wins; for example, rows (Signature, A)
                                // then (Signature, B) keep A.
                                if (string.IsNullOrEmpty(key) || accountSettings.ContainsKey(key))
                                {
                                    continue;
                                }

                                accountSettings.Add(key, (sourceSettingReader["Value"]) as string);
                            }
                        }
                    }
                }
                finally
                {
                    sourceConn.Close();
                }
            }

            // The target is the file named by the "main" entry of
            // DatabaseDefinitions.MailAccountDatabases, inside databaseFolder.
            var targetConn = new SQLiteConnection
            {
                ConnectionString = this.connectionStringProvider.GetConnectionString(
                    Path.Combine(databaseFolder, DatabaseDefinitions.MailAccountDatabases["main"]), new DbConnectionParams())
            };

            using (targetConn)
            {
                targetConn.Open();

                try
                {
                    // Each matching key is inserted with its own command and no explicit
                    // transaction, so each row commits alone, and a failure partway keeps the rows
                    // already written.
                    foreach (var key in accountSettings.Keys)
                    {
                        const string recordInsert = "INSERT INTO AccountSetting (Key, Value) VALUES (@key, @value)";
                        string actualKey;
                        // Only AddSignature and Signature are carried over, renamed to the
                        // UseSignature and Signature setting names; any other legacy key has no
                        // case and is dropped. The legacy value text is copied unchanged, so
                        // AddSignature's value is stored under the UseSignature name.
                        switch (key)
                        {
                            case "AddSignature":
                                actualKey = MailAccountSettingsDefinitions.UseSignature.Name;
                                using (var targetCommand = new SQLiteCommand(recordInsert, targetConn))
                                {
                                    targetCommand.Parameters.AddWithValue("@key", actualKey);
                                    targetCommand.Parameters.AddWithValue("@value", accountSettings[key]);
                                    targetCommand.ExecuteNonQuery();
                                }

                                break;
                            case "Signature":
                                actualKey = MailAccountSettingsDefinitions.Signature.Name;
                                using (var targetCommand = new SQLiteCommand(recordInsert, targetConn))
                                {
                                    targetCommand.Parameters.AddWithValue("@key", actualKey);
                                    targetCommand.Parameters.AddWithValue("@value", accountSettings[key]);
                                    targetCommand.ExecuteNonQuery();
                                }

                                break;
                        }
                    }
                }
                finally
                {
                    // Closes the target even if an insert throws.
                    targetConn.Close();
                }
            }
        }
    }
}
