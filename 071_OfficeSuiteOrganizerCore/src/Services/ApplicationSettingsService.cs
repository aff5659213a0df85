/*
 * Application-level settings store: these three overrides are the storage hooks of
 * SettingsServiceBase, mapping each setting definition to a string value in the
 * ApplicationSettings table of the app store database, keyed by the definition's Name.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Data;

namespace OfficeSuite.Organizer.Core.Services
{
    internal class ApplicationSettingsService : SettingsServiceBase, IApplicationSettingsService
    {
        private readonly IAppStoreDbContext storageContext;

        public ApplicationSettingsService(ILogger logger, IAppStoreDbContext storageContext)
            : base(logger)
        {
            this.storageContext = storageContext;
        }

        /// <summary>
        /// Same key scheme as the account settings service but a separate table, so one definition
        /// name can hold different values at application and account level.
        /// </summary>
        protected override bool TryReadValueFromStorage<T>(SettingDefinition<T> definition, out string stringValue)
        {
            return storageContext.ApplicationSettings.TryFindByKey(definition.Name, out stringValue);
        }

        protected override void SaveValueToStorage<T>(SettingDefinition<T> definition, string stringValue)
        {
            storageContext.ApplicationSettings.InsertOrUpdate(definition.Name, stringValue);
        }

        protected override void RemoveValueFromStorage<T>(SettingDefinition<T> definition)
        {
            storageContext.ApplicationSettings.DeleteByKey(definition.Name);
        }
    }
}
