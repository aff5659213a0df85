/*
 * Read-only settings for MSI to MSIX migration: an enable flag, the migrator download URL, a
 * supported Windows version, a customer filter and two business-user flags.
 */
using System;

namespace OfficeSuite.TagManager.MsiToMsixMigration
{
	public class MsiToMsixMigrationConfiguration
	{
		/// <summary>
		/// userType sets CustomerType, and the two business flags set the Premium-named properties.
		/// </summary>
		public MsiToMsixMigrationConfiguration(
			bool isEnabled, string migratorDownloadUrl, Version supportedWindowsVersion,
			RateUs.CustomerType userType, bool migrateBusinessUsers, bool migrateOnlyBusinessUsers)
		{
			IsEnabled = isEnabled;
			MigratorDownloadUrl = migratorDownloadUrl;
			SupportedWindowsVersion = supportedWindowsVersion;
			CustomerType = userType;
			MigrateBusinessPremiumUsers = migrateBusinessUsers;
			MigrateOnlyBusinessPremiumUsers = migrateOnlyBusinessUsers;
		}

		public bool IsEnabled { get; }

		public string MigratorDownloadUrl { get; }

		public Version SupportedWindowsVersion { get; }

		public RateUs.CustomerType CustomerType { get; }

		public bool MigrateBusinessPremiumUsers { get; }

		public bool MigrateOnlyBusinessPremiumUsers { get; }

		/// <summary>
		/// Default, a static field rather than a property, is disabled, targets CustomerType.All
		/// and leaves both business flags false.
		/// </summary>
		public static MsiToMsixMigrationConfiguration Default = new MsiToMsixMigrationConfiguration(
			false,
			"https://cfg.quarefen.com/update/com.quarefen.windows.appx.migrator/10.80.61572/full/MsiToMsixSilentMigrator.exe",
			new Version("10.0.17763.0"),
			RateUs.CustomerType.All,
			false,
			false);
	}
}
