using System;
using System.IO;
using System.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Adapters;
using OfficeSuite.Contacts.Core.Helpers;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser.Types;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    /// <summary>
    /// vCards read into contacts and written back, through the deserializer, factory and adapter that the
    /// contacts account scope registers, on the account's settings store.
    /// </summary>
    public class VCardTests : IDisposable
    {
        private const string Card =
            "BEGIN:VCARD\r\nVERSION:3.0\r\nUID:ada-1\r\nFN:Ada Lovelace\r\nN:Lovelace;Ada;;Lady;\r\n" +
            "ORG:Analytical Engines;Research\r\nTITLE:Mathematician\r\nBDAY:1815-12-10\r\nGENDER:F\r\n" +
            "NOTE:First line\\nsecond\\, with comma\r\nCATEGORIES:friends,work\r\n" +
            "EMAIL;TYPE=INTERNET,WORK:ada@example.org\r\nEMAIL;TYPE=INTERNET,HOME,pref:ada@home.example.org\r\n" +
            "TEL;TYPE=CELL:+44 20 7946 0000\r\nADR;TYPE=HOME:;;12 St James's Square;London;;SW1Y 4JH;UK\r\n" +
            "item1.EMAIL;TYPE=INTERNET:lab@example.org\r\nitem1.X-ABLABEL:_$!<Lab>!$_\r\n" +
            "X-UNKNOWN;X-P=1:kept as it is\r\nEND:VCARD\r\n";

        private readonly StorageFixture fixture = new StorageFixture();
        private readonly AccountSettingsDbContext settingsStore;
        private readonly AccountSettingsService settings;

        public VCardTests()
        {
            var account = new Account(7, "9a1b2c3d-4e5f-4a6b-8c7d-000000000007");
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            settingsStore = new AccountSettingsDbContext(new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore), "main"), DataConnectionOptions.Blocking, fixture.Logger);
            settings = new AccountSettingsService(fixture.Logger, settingsStore);
        }

        public void Dispose()
        {
            settingsStore.Dispose();
            fixture.Dispose();
        }

        private Contact Read(string card)
        {
            return new ContactsDeserializer(fixture.Logger, new VCardToContactFactory(fixture.Logger, settings)).Deserialize(card).Single();
        }

        [Fact]
        public void VCard_IsReadIntoAContactAndWrittenBack()
        {
            Contact contact = Read(Card);
            Assert.Equal("ada-1", contact.ComponentIdentifier);
            Assert.Equal("Ada Lovelace", contact.DisplayName);
            Assert.Equal(("Ada", "Lovelace", "Lady"), (contact.FirstName, contact.LastName, contact.Prefix));
            Assert.Equal(("Analytical Engines", "Research", "Mathematician"), (contact.Organization, contact.Department, contact.Title));
            Assert.Equal(new DateTime(1815, 12, 10), contact.Birthday);
            Assert.Equal(Gender.Female, contact.Gender);
            Assert.Equal("First line\nsecond, with comma", contact.Comment);
            Assert.Equal("+44 20 7946 0000", Assert.Single(contact.Telephones).Telephone);
            Assert.Equal("12 St James's Square", Assert.Single(contact.Addresses).Street);

            string written = new ContactToVCardAdapter(contact, settings).Content;

            Contact again = Read(written);
            Assert.Equal(("Ada Lovelace", "Lovelace", "Research"), (again.DisplayName, again.LastName, again.Department));
            Assert.Equal(contact.Comment, again.Comment);
            Assert.Equal(new[] { "friends", "work" }, new SerializableCollection<string>(again.Categories).ToArray());
            Assert.Equal(contact.Emails.Select(e => e.Email), again.Emails.Select(e => e.Email));
            Assert.Equal(("London", "SW1Y 4JH", "UK"), (again.Addresses.Single().City, again.Addresses.Single().Zip, again.Addresses.Single().Country));
            Assert.Equal("X-UNKNOWN;X-P=1:kept as it is", Assert.Single(again.CustomExtensions).CustomExtension);

            // A card without categories is written back without them.
            Assert.DoesNotContain("CATEGORIES", new ContactToVCardAdapter(Read("BEGIN:VCARD\r\nVERSION:3.0\r\nFN:B\r\nTEL:1\r\nEND:VCARD"), settings).Content);
        }

        [Fact]
        public void GroupedItemsAndPreferences_FollowTheCardsLabels()
        {
            Contact contact = Read(Card);

            ContactEmail lab = contact.Emails.Single(e => e.Email == "lab@example.org");
            Assert.Equal("Lab", lab.Purpose);
            Assert.Equal(new[] { "X-UNKNOWN;X-P=1:kept as it is" }, contact.CustomExtensions.Select(x => x.CustomExtension));
            Assert.Equal("WORK", contact.Emails.First().Purpose);
            Assert.Equal(new[] { 0, 1, 0 }, contact.Emails.Select(e => e.Preference));
            // A card that marks no entry preferred gets its first one marked.
            Assert.Equal(1, Read("BEGIN:VCARD\r\nVERSION:3.0\r\nFN:B\r\nTEL:1\r\nTEL:2\r\nEND:VCARD").Telephones.First().Preference);
        }

        [Fact]
        public void TextWithoutACard_GivesNoContact()
        {
            Assert.Empty(new ContactsDeserializer(fixture.Logger, new VCardToContactFactory(fixture.Logger, settings)).Deserialize("FN:no card"));
            Assert.Null(VCardHelper.LoadVCard("FN:no card", fixture.Logger));
        }
    }
}
