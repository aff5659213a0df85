/*
 * Exposes the two stored user-research counters as plain int properties over the shared settings
 * repository. There is no cache: each get calls Read, and each set calls Write with a lambda that
 * assigns only that one property.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite.Settings;

namespace MiraLor.UserProductResearchService.UserProductResearchSettingsProvider;

public class UserResearchSettingsProvider : IUserResearchSettingsProvider
{
	private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

	public UserResearchSettingsProvider(ISharedSettingsRepository officeSuiteSettingsRepository)
	{
		this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
	}

	public int ProductLaunches
	{
		// Each read loads the settings group through the repository again, so two reads in a row
		// may each cost a load.
		get => officeSuiteSettingsRepository.Read<IUserResearchSettings>().ProductLaunches;
		set => officeSuiteSettingsRepository.Write(settings => settings.ProductLaunches = value);
	}

	public int HandledResearchVersion
	{
		get => officeSuiteSettingsRepository.Read<IUserResearchSettings>().HandledResearchVersion;
		set => officeSuiteSettingsRepository.Write(settings => settings.HandledResearchVersion = value);
	}

}
