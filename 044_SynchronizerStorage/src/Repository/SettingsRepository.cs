/*
 * Stores boolean settings as rows in the settings database, writing "1" or "0" as the value text;
 * each read or write opens its own context from the factory and disposes it at once.
 */
using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;
using System;
using System.Linq;

namespace Synchronizer.Storage.Repository
{
    public class SettingsRepository : ISettingsRepository
    {
        private readonly IDbContextFactory<SettingsDbContext> dbContextFactory;

        /// <summary>
        /// Used as the Key column value; changing it makes GetSyncPaused miss existing rows and
        /// return null.
        /// </summary>
        private const string SyncPausedKey = "SyncPaused";
        private const string ShouldCalcHashesKey = "ShouldCalcHashes";

        private const string True = "1";
        private const string False = "0";

        public SettingsRepository(IDbContextFactory<SettingsDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        #region get/set from table; can be left-side operands on any platform

        /// <summary>
        /// Returns null when no SyncPaused row exists yet, so callers can tell an unset value from
        /// false.
        /// </summary>
        public bool? GetSyncPaused() => GetBoolValue(SyncPausedKey);

        #endregion

        //if writing methods with different implementation for desktop(Windows&Mac) and mobile(Android), that must be moved in the section
        #region can be left side operands safe only on mobile, for desktop is changed - either WriteOnlyMode or MirroringMode

        public void SetSyncPaused(bool paused) => SetBoolValue(SyncPausedKey, paused);

        #endregion

        #region general settings implementation

        private bool? GetBoolValue(string key)
        {
            using (SettingsDbContext context = CreateContext())
            {
                // Key is the primary key, so at most one row matches.
                Setting setting = context.Setting.FirstOrDefault(s => s.Key == key);

                if (setting != null)
                {
                    return StringToBool(setting.Value);
                }
            }

            return null;
        }

        private void SetBoolValue(string key, bool value)
        {
            var setting = new Setting
            {
                Key = key,
                Value = BoolToString(value)
            };

            using (SettingsDbContext context = CreateContext())
            {
                // Replaces on the Key primary key, so a second write for the same key overwrites
                // the first.
                context.InsertOrReplace(setting);
            }
        }

        private SettingsDbContext CreateContext()
        {
            return dbContextFactory.Create();
        }

        private string BoolToString(bool value)
        {
            return value ? True : False;
        }

        private bool StringToBool(string value)
        {
            // Accepts only the exact strings BoolToString writes; a stored "true" or a null value
            // throws InvalidCastException.
            if (value != True && value != False)
            {
                throw new InvalidCastException("Unknown conversion to bool from " + value);
            }

            return value == True;
        }

        #endregion
    }
}
