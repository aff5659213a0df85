/*
 * Works out which dependency packages an AppInstaller still needs on this machine. The public
 * method asks the provider for manifest dependencies, keeps the highest MinVersion per name, and
 * checks the current user's installed packages through PackageManager. A dependency counts as
 * satisfied when an installed package with a matching architecture reaches its MinVersion. Each
 * unsatisfied dependency is then looked up among the installer's DependencyPackages. Entries found
 * there are returned as packages to install, while the rest are returned separately and, unless
 * they are WebView2, reported through an event. Two static helpers handle architecture matching,
 * both in that path and in the error fallback.
 */
#nullable enable
using QuareFen.Core.Contracts.Interfaces;
using System.Runtime.InteropServices;

namespace QuareFen.Windows.Packages;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using global::Windows.ApplicationModel;
using global::Windows.System;
using global::Windows.Management.Deployment;

public class PackageDependenciesService
{
    /// <summary>
    /// Receives the dependency lists, warnings and errors, including the exception that triggers
    /// the fallback.
    /// </summary>
    private readonly ILogger logger;
    /// <summary>
    /// Supplies the manifest dependencies for an installer; it is the first call of each resolution
    /// and can fail into the fallback.
    /// </summary>
    private readonly IAppInstallerDependenciesProvider appInstallerDependenciesProvider;

    public PackageDependenciesService(ILogger logger, IAppInstallerDependenciesProvider appInstallerDependenciesProvider)
    {
        this.logger = logger;
        this.appInstallerDependenciesProvider = appInstallerDependenciesProvider;
    }

    /// <summary>
    /// Raised once for each unsatisfied dependency, other than WebView2, that has no installer
    /// entry with the same name, publisher and a suitable architecture.
    /// </summary>
    public event EventHandler<DependencyPackageMissingFromAppInstallerEventArgs> OnDependencyPackageMissingFromAppInstaller = null!;

    /// <summary>
    /// Raised with the caught exception just before the fallback result is built.
    /// </summary>
    public event EventHandler<Exception> OnGetDependencyPackagesError = null!;

    /// <summary>
    /// This method does not throw for errors raised while resolving dependencies. It logs them and
    /// raises OnGetDependencyPackagesError before falling back. A cancel of the caller's token is
    /// not caught.
    /// </summary>
    public async Task<PackageDependencies> GetPackageDependenciesNeededToInstallAsync(AppInstaller installer, CancellationToken cancellationToken)
    {
        try
        {
            // Await here so that exceptions thrown asynchronously reach the filter below.
            return await GetPackageDependenciesNeededToInstallAsyncInternal(installer, cancellationToken);
        }
        catch (Exception exception) when (!(exception is OperationCanceledException && cancellationToken.IsCancellationRequested))
        {
            logger.LogError(exception);
            OnGetDependencyPackagesError?.Invoke(this, exception);
            // Without knowing what is installed, every installer dependency whose architecture
            // string suits this process is returned, whether or not it is already present.
            IReadOnlyList<DependencyPackage> dependencyPackagesForArchitecture = installer.DependencyPackages
                .Where(p => IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(ConvertToPackageArchitecture(p.ProcessorArchitecture))).ToList();
            logger.LogWarn($"Unable to fetch AppxManifest packages due to an error. As a result, we cannot determine if the required dependencies are installed. \r\n                Falling back to returning all dependency URLs from the AppInstaller for the current architecture.\r\n                Packages:\r\n                {string.Join(",\n", dependencyPackagesForArchitecture.Select(x => $"Name: '{x.Name}', Version: '{x.Version}'"))}");
            // The fallback reports no dependencies as missing from the installer, so the event for
            // missing packages is never raised on this path.
            return new PackageDependencies(dependencyPackagesForArchitecture, new List<AppxManifestDependency>());
        }
    }

    private async Task<PackageDependencies> GetPackageDependenciesNeededToInstallAsyncInternal(AppInstaller installer, CancellationToken cancellationToken)
    {
        // Dependencies may repeat the same name with different MinVersion values; they are reduced
        // below.
        var manifestDependencies = await appInstallerDependenciesProvider.GetDependenciesAsync(installer, cancellationToken);
        // we can have the same dependency in multiple versions, with each version having a different MinVersion
        // We only need to install the one that has the highest required MinVersion
        var distinctDependencyGraph = manifestDependencies
            .GroupBy(dep => dep.Name)
            .Select(group =>
                group.OrderByDescending(dep => dep.MinVersion).First())
            .ToList();
        // Grouping uses Name alone, so for example entries at 14.0.1 and 14.0.3 collapse to one
        // with MinVersion 14.0.3, even if their publishers differ.
        logger.LogInfo($"DependencyPackages: Identified distinct dependency packages with the highest required MinVersion:\r\n                {string.Join(",\n", distinctDependencyGraph.Select(x => $"Name: '{x.Name}', MinVersion: '{x.MinVersion}'"))}");

        // Created once per call and reused for every dependency query in the loop.
        var packageManager = new PackageManager();

        var missingDependencies = new List<AppxManifestDependency>();

        foreach (var dependency in distinctDependencyGraph)
        {
            logger.LogInfo($"Checking installed packages for dependency with Name: '{dependency.Name}' and MinVersion: '{dependency.MinVersion}'.");

            // An empty user security identifier makes PackageManager search the current user's
            // packages, filtered by name and publisher across the listed package types.
            var installedPackages = packageManager.FindPackagesForUserWithPackageTypes(
                string.Empty,
                dependency.Name,
                dependency.Publisher,
                PackageTypes.Main | PackageTypes.Framework | PackageTypes.Resource | PackageTypes.Bundle | PackageTypes.Xap | PackageTypes.Optional
            );
            var packageInfos = installedPackages.Select(p => $"Name: '{p.Id.Name}', Version: '{p.Id.Version}', Architecture: '{p.Id.Architecture}'").ToList();

            if (packageInfos.Any())
            {
                logger.LogInfo($"Installed packages for '{dependency.Name}':\n{string.Join("\n", packageInfos)}");
            }
            else
            {
                logger.LogInfo($"No installed packages found for '{dependency.Name}'.");
            }

            var meetsRequirements = false;

            // One satisfying package is enough; packages for other architectures are ignored even
            // if their version is high enough.
            foreach (var package in installedPackages)
            {
                if (!IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(package.Id.Architecture))
                {
                    logger.LogDebug($"Skipping package '{package.Id.Name}' with architecture '{package.Id.Architecture}' as it does not match the current machine's architecture.");
                    continue;
                }

                // The comparison is inclusive, so for example installed 14.0.30035 against
                // MinVersion 14.0.30035 is accepted, while 14.0.30000 is not.
                if (package.Id.Version.ToSystemVersion() >= dependency.MinVersion)
                {
                    logger.LogDebug($"Package '{package.Id.Name}' with version '{package.Id.Version}' satisfies the MinVersion requirement.");
                    meetsRequirements = true;
                    break;
                }
            }

            if (!meetsRequirements)
            {
                logger.LogInfo($"DependencyPackages: Dependency package with Name: '{dependency.Name}' and MinVersion: '{dependency.MinVersion}' " +
                               $"is either not installed or has a MinVersion lower than the minimum required one.");
                // Only dependencies with no suitable installed package reach the second phase
                // below.
                missingDependencies.Add(dependency);
            }
        }

        var dependencyPackages = new List<DependencyPackage>();
        var missingAppxDependencies = new List<AppxManifestDependency>();
        foreach (var missingDependency in missingDependencies)
        {
            // An installer entry is matched by name, publisher and architecture, not by version,
            // so the first entry with those values that suits the current architecture is returned.
            var package = installer.DependencyPackages.FirstOrDefault(dep => dep.Name == missingDependency.Name && dep.Publisher == missingDependency.Publisher
                && IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(ConvertToPackageArchitecture(dep.ProcessorArchitecture)));
            // Found entries are what the caller downloads or installs.
            if (package != null)
            {
                dependencyPackages.Add(package);
            }
            else
            {
                // Reported in the result even for WebView2, so the caller still sees that it is
                // absent.
                missingAppxDependencies.Add(missingDependency);
                // WebView2 dependencies are not raised as an event or logged as errors when the
                // installer does not supply them.
                if (!missingDependency.IsWebView2)
                {
                    OnDependencyPackageMissingFromAppInstaller?.Invoke(this, new DependencyPackageMissingFromAppInstallerEventArgs(missingDependency.Name, missingDependency.Publisher));
                    logger.LogError($"Dependency package not found for {missingDependency.Name}, {missingDependency.Publisher}");
                }
            }
        }

        // The first list holds installer entries to install, and the second holds unsatisfied
        // dependencies that the installer cannot provide.
        return new PackageDependencies(dependencyPackages, missingAppxDependencies);
    }

    private static ProcessorArchitecture ConvertToPackageArchitecture(string packageArchitectureString)
    {
        // The comparison ignores case, so "X64" and "x64" both map to X64. Any other string
        // maps to Unknown and is then filtered out as non-matching.
        return packageArchitectureString.ToLower() switch
        {
            "x86" => ProcessorArchitecture.X86,
            "arm" => ProcessorArchitecture.Arm,
            "arm64" => ProcessorArchitecture.Arm64,
            "x64" => ProcessorArchitecture.X64,
            "neutral" => ProcessorArchitecture.Neutral,
            _ => ProcessorArchitecture.Unknown
        };
    }
    /// <summary>
    /// Neutral packages match every machine. Arm packages match Arm, Armv6 and Arm64 processes,
    /// while x64, x86 and Arm64 match only the same process architecture. Unknown, and any other value,
    /// never matches. The check uses the architecture of the running process, which can differ from
    /// the machine's own.
    /// </summary>
    private static bool IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(ProcessorArchitecture processorArchitecture)
    {
        // For example, an x86 process on an x64 machine reports X86, so only x86 and neutral
        // packages match it.
        var machineArchitecture = RuntimeInformation.ProcessArchitecture;
        if (processorArchitecture == ProcessorArchitecture.Neutral)
        {
            return true;
        }

        if (processorArchitecture == ProcessorArchitecture.X64 && machineArchitecture == Architecture.X64)
        {
            return true;
        }

        if (processorArchitecture == ProcessorArchitecture.X86 && machineArchitecture == Architecture.X86)
        {
            return true;
        }

        if (processorArchitecture == ProcessorArchitecture.Arm64 && machineArchitecture == Architecture.Arm64)
        {
            return true;
        }

        // This is the only case where one package architecture matches several process
        // architectures, so Arm packages are accepted in an Arm64 process.
        if (processorArchitecture == ProcessorArchitecture.Arm && (
                machineArchitecture == Architecture.Arm ||
                machineArchitecture == Architecture.Armv6 ||
                machineArchitecture == Architecture.Arm64))
        {
            return true;
        }
        // Reached for Unknown and for any pairing not listed above, such as an X64 package in an
        // Arm64 process.
        return false;
    }
}
