/*
 * Account-level settings store: these three overrides are the storage hooks of
 * SettingsServiceBase, mapping each setting definition to a string value in the AccountSettings
 * table of the account database, keyed by the definition's Name.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Data;

namespace OfficeSuite.Organizer.Core.Services
{
    public class AccountSettingsService : SettingsServiceBase, IAccountSettingsService
    {
        private readonly IAccountSettingsDbContext storageContext;

        public AccountSettingsService(ILogger logger, IAccountSettingsDbContext storageContext)
            : base(logger)
        {
            this.storageContext = storageContext;
        }

        /// <summary>
        /// Only the definition's Name is used as the key and the type T plays no part here, so
        /// conversion to and from T happens outside these hooks.
        /// </summary>
        protected override bool TryReadValueFromStorage<T>(SettingDefinition<T> definition, out string stringValue)
        {
            return storageContext.AccountSettings.TryFindByKey(definition.Name, out stringValue);
        }

        protected override void SaveValueToStorage<T>(SettingDefinition<T> definition, string stringValue)
        {
            storageContext.AccountSettings.InsertOrUpdate(definition.Name, stringValue);
        }

        protected override void RemoveValueFromStorage<T>(SettingDefinition<T> definition)
        {
            storageContext.AccountSettings.DeleteByKey(definition.Name);
        }
    }
}
