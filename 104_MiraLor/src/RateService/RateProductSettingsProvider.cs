/*
 * Exposes the rating settings as plain properties over the shared repository. Each getter reads a
 * fresh settings object. Each setter is its own load-change-store of one field, so two assignments
 * in a row are two separate writes.
 */
using OfficeSuite.Settings;

namespace MiraLor.RateService
{
	public class RateProductSettingsProvider : IRateProductSettingsProvider
	{
		private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

		public RateProductSettingsProvider(ISharedSettingsRepository officeSuiteSettingsRepository)
		{
			this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
		}

		public int ProductLaunches
		{
			get => officeSuiteSettingsRepository.Read<IRateProductSettings>().ProductLaunches;
			set => officeSuiteSettingsRepository.Write(settings => settings.ProductLaunches = value);
		}

		public long FirstLaunchDate
		{
			get => officeSuiteSettingsRepository.Read<IRateProductSettings>().FirstLaunchDate;
			set => officeSuiteSettingsRepository.Write(settings => settings.FirstLaunchDate = value);
		}

		public int RateDialogDisplays
		{
			get => officeSuiteSettingsRepository.Read<IRateProductSettings>().RateDialogDisplays;
			set => officeSuiteSettingsRepository.Write(settings => settings.RateDialogDisplays = value);
		}

		public System.DateTime LastDisplay
		{
			get => officeSuiteSettingsRepository.Read<IRateProductSettings>().LastDisplay;
			set => officeSuiteSettingsRepository.Write(settings => settings.LastDisplay = value);
		}
		
		/// <summary>
		/// Stored as a string, such as "2.5.1" for Version 2.5.1. Null or empty reads back as null,
		/// and a malformed string makes Version.Parse throw.
		/// </summary>
		public System.Version LastStoredVersion
		{
			get
			{
				string version = officeSuiteSettingsRepository.Read<IRateProductSettings>().Version;
				return !string.IsNullOrEmpty(version)
					? System.Version.Parse(version)
					: null;
			}
			// A null version is stored as a null string, which reads back as null.
			set => officeSuiteSettingsRepository.Write(settings => settings.Version = value != null ? value.ToString() : null);
		}

		public bool VersionAlreadyRated
		{
			get => officeSuiteSettingsRepository.Read<IRateProductSettings>().VersionAlreadyRated;
			set => officeSuiteSettingsRepository.Write(settings => settings.VersionAlreadyRated = value);
		}
	}
}
