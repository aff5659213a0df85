using System.Collections.Generic;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The Organizer account's place in the account list: the default account first, the local account just before
    /// the temp account at the end, any other by its id; the order chosen is stored once and read back.
    /// </summary>
    public class OrganizerAccountTests
    {
        internal sealed class Settings : IAccountSettingsService, IApplicationSettingsService
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public int Writes { get; private set; }

            public T GetValue<T>(SettingDefinition<T> definition) => values.TryGetValue(definition.Name, out object value) ? (T)value : definition.DefaultValue;

            public void SetValue<T>(SettingDefinition<T> definition, T value)
            {
                values[definition.Name] = value;
                Writes++;
            }

            public void RemoveValue<T>(SettingDefinition<T> definition) => values.Remove(definition.Name);
        }

        private static (OrganizerAccount, Settings) Make(string guid, int id = 7, string defaultGuid = "")
        {
            var accountSettings = new Settings();
            var applicationSettings = new Settings();
            applicationSettings.SetValue(ApplicationSettingsDefinitions.DefaultAccountGuid, defaultGuid);
            var globalSettings = new StorageFixture.FolderSettings("unused");
            return (new OrganizerAccount(new Account(id, guid), null, null, accountSettings, applicationSettings, null, globalSettings,
                null, null, null, null, null), accountSettings);
        }

        [Fact]
        public void Order_is_chosen_by_the_kind_of_account_and_stored_once()
        {
            var folders = new StorageFixture.FolderSettings("unused");
            (OrganizerAccount user, Settings userSettings) = Make("user", 7);
            Assert.Equal(7, user.AccountOrder);
            Assert.Equal(7, user.AccountOrder);
            Assert.Equal(1, userSettings.Writes);
            Assert.Equal(7, userSettings.GetValue(AccountSettingsDefinitions.AccountOrder));

            Assert.Equal(0, Make("user", 7, defaultGuid: "user").Item1.AccountOrder);
            Assert.Equal(int.MaxValue - 1, Make(folders.LocalAccountGuid).Item1.AccountOrder);
            Assert.Equal(int.MaxValue, Make(folders.TempAccountGuid).Item1.AccountOrder);
        }

        [Fact]
        public void A_stored_order_is_kept()
        {
            (OrganizerAccount account, Settings settings) = Make("user", 7, defaultGuid: "user");
            settings.SetValue(AccountSettingsDefinitions.AccountOrder, 3);

            Assert.Equal(3, account.AccountOrder);
            account.AccountOrder = 3;
            Assert.Equal(1, settings.Writes);
        }
    }
}
