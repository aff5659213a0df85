/*
 * Specializes the base install-data registry setup for the desktop product. It passes the fixed
 * name "QuareFen" and the pair's product name to the base class, and reads EULA data from the
 * LocalMachine hive.
 */
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Registries;

public class DesktopInstallDataRegistries : InstallDataRegistries
{
	const string NeverOverwritablesKeyName = "NeverOverwritables";

	public DesktopInstallDataRegistries(
		ProductRegistryPair productRegistryPair,
		DefaultAnalyticsConfiguration defaultAnalyticsConfiguration,
		ILogger logger)
		: base("QuareFen", productRegistryPair.ProductName, defaultAnalyticsConfiguration, logger)
	{ }

	/// <summary>
	/// Per-product install data is kept one subkey below productRegistryPath, in a subkey named
	/// NeverOverwritables.
	/// </summary>
	protected override string InstallDataPerProductSubKeyPath => $"{productRegistryPath}\\{NeverOverwritablesKeyName}";

	protected override Microsoft.Win32.RegistryHive GetEulaRegistryHive() => Microsoft.Win32.RegistryHive.LocalMachine;
}
