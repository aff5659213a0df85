/*
 * Declares the per-account contacts settings as static typed definitions, each pairing a key
 * prefixed with contacts_ with a default value; both trailing constructor flags are false for
 * every entry. The type initializer creates the definitions once, and all readers share them. The
 * defaults describe an unconfigured account: no account type, a null server address, an empty
 * display name and read-only folder list, all feature flags false, and no practical limit on
 * e-mail, phone or address counts.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Contacts.Common
{
	public class ContactsAccountSettingsDefinitions
	{
		/// <summary>
		/// The default is written as Common.ContactsAccountType.None because, inside this class,
		/// the bare name ContactsAccountType in an expression binds to this field rather than the
		/// enum, so .None would not compile.
		/// </summary>
		public static readonly Organizer.Common.Configuration.SettingDefinition<ContactsAccountType> ContactsAccountType = new Organizer.Common.Configuration.SettingDefinition<ContactsAccountType>("contacts_account_type", Common.ContactsAccountType.None, false, false);
		
		public static readonly Organizer.Common.Configuration.SettingDefinition<string> ContactsServerAddress = new Organizer.Common.Configuration.SettingDefinition<string>("contacts_server_address", null, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<string> ContactsDisplayName = new Organizer.Common.Configuration.SettingDefinition<string>("contacts_display_name", string.Empty, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<string> CustomInstantMessengerExtension = new Organizer.Common.Configuration.SettingDefinition<string>("contacts_custom_instant_messenger_extension", null, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<string> ReadonlyFolders = new Organizer.Common.Configuration.SettingDefinition<string>("contacts_readonly_folders", string.Empty, false, false);

		/// <summary>
		/// DateTime.MinValue is the earliest representable time, so any real sync time compares
		/// later than the default.
		/// </summary>
		public static readonly Organizer.Common.Configuration.SettingDefinition<DateTime> LastSyncDateTimeUTC = new Organizer.Common.Configuration.SettingDefinition<DateTime>("contacts_last_sync_date", DateTime.MinValue, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<bool> NeedsPurposeForAddress = new Organizer.Common.Configuration.SettingDefinition<bool>("contacts_needs_purpose_for_address", false, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<bool> NeedsPurposeForPhone = new Organizer.Common.Configuration.SettingDefinition<bool>("contacts_needs_purpose_for_phone", false, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<bool> SupportsFolderManipulation = new Organizer.Common.Configuration.SettingDefinition<bool>("contacts_supports_folder_manipulation", false, false, false);

		/// <summary>
		/// With int.MaxValue as the default, a check such as count &lt;= limit holds for every int
		/// count until another value is stored.
		/// </summary>
		public static readonly Organizer.Common.Configuration.SettingDefinition<int> MaxEmailsCount = new Organizer.Common.Configuration.SettingDefinition<int>("contacts_max_emails_count", int.MaxValue, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<int> MaxPhonesCount = new Organizer.Common.Configuration.SettingDefinition<int>("contacts_max_phones_count", int.MaxValue, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<int> MaxAddressesCount = new Organizer.Common.Configuration.SettingDefinition<int>("contacts_max_addresses_count", int.MaxValue, false, false);

		public static readonly Organizer.Common.Configuration.SettingDefinition<bool> NeedsVcfInUniqueIdentifier = new Organizer.Common.Configuration.SettingDefinition<bool>("contacts_needs_vcf_in_unique_identifier", false, false, false);
	}
}
