/*
 * Collects the package dependencies that are declared in the AppxManifest of an app installer's
 * main entry and of each of its optional packages, and returns them as one list. For each URI, the
 * factory opens a package reader, and the manifest reader pulls the dependencies out of it. The
 * main entry's dependencies come first, followed by those of each optional package in the order
 * the installer lists them.
 */
using QuareFen.Core.Contracts.Interfaces;
using System.IO;

namespace QuareFen.Windows.Packages;

public class AppInstallerDependenciesProvider : IAppInstallerDependenciesProvider
{
	private readonly ILogger logger;
	private readonly IAppxPackageReaderFactory appxPackageReaderFactory;
	private readonly IAppxManifestReader appxManifestReader;

	public AppInstallerDependenciesProvider(
		ILogger logger, IAppxPackageReaderFactory appxPackageReaderFactory,
		IAppxManifestReader appxManifestReader)
	{
		this.logger = logger;
		this.appxPackageReaderFactory = appxPackageReaderFactory;
		this.appxManifestReader = appxManifestReader;
	}

	public async Task<IReadOnlyList<AppxManifestDependency>> GetDependenciesAsync(AppInstaller installer,
		CancellationToken cancellationToken)
	{
		// When both a bundle and a main package are set, the bundle wins. Its presence also
		// decides whether an inner package must be opened before the manifest is read.
		var isMainPackage = installer.MainBundle != null;
		var packageUri = installer.MainBundle?.Uri ?? installer.MainPackage?.Uri;
		// Only reached when the installer has neither a bundle URI nor a main package URI.
		if (packageUri == null)
		{
			throw new ArgumentNullException(nameof(packageUri));
		}

		logger.LogDebug($"DependencyPackages: Starting to retrieve dependency packages from AppxManifest for the main package at URI '{packageUri}'.");
		
		// For the bundle case, this gives the entry name passed to ReadPackage. For example,
		// '.../App.msixbundle' gives 'App.msixbundle'.
		var packageFileName = Path.GetFileName(packageUri.LocalPath);
		using var packageReader =
			await appxPackageReaderFactory.CreateSmallFilePackageReaderAsync(packageUri, cancellationToken);

		var dependencyPackages = new List<AppxManifestDependency>();
		
		if (isMainPackage)
		{
			using var appxPackageReader = packageReader.ReadPackage(packageFileName, cancellationToken);
			dependencyPackages = await appxManifestReader.Read(appxPackageReader, cancellationToken);
		}
		else
		{
			dependencyPackages = await appxManifestReader.Read(packageReader, cancellationToken);
		}

		logger.LogInfo($"""
				DependencyPackages: Retrieved AppxManifest dependencies for package at URI '{packageUri}':
				{string.Join(",\n", dependencyPackages.Select(x => $"Name: '{x.Name}', MinVersion: '{x.MinVersion}'"))}
				""");
		
		// Optional dependencies are appended without removing duplicates, so one name can appear
		// several times with different minimum versions.
		foreach (var optionalPackage in installer.OptionalPackages)
		{
			logger.LogDebug($"DependencyPackages: Starting to retrieve dependency packages from AppxManifest for the optional package at URI '{optionalPackage.Uri}'.");
			
			using var optionalPackageReader =
				await appxPackageReaderFactory.CreateSmallFilePackageReaderAsync(
					optionalPackage.Uri, cancellationToken);
			var optionalDependencyPackages = await appxManifestReader.Read(optionalPackageReader, cancellationToken);
			
			dependencyPackages.AddRange(optionalDependencyPackages);
			
			logger.LogInfo($"""
					DependencyPackages: Retrieved AppxManifest dependencies for optional package at URI '{optionalPackage.Uri}':
					{string.Join(",\n", optionalDependencyPackages.Select(x => $"Name: '{x.Name}', MinVersion: '{x.MinVersion}'"))}
					""");
		}
		
		return dependencyPackages;
	}
}
