/*
 * Works out which dependency packages must be downloaded before an app described by an
 * AppInstaller can be installed. It reads the AppxManifest of the main bundle or package and of
 * each optional package, and merges their PackageDependency and ExternalDependency entries,
 * keeping the highest MinVersion per name. It then checks the current user's installed packages
 * for one with a suitable architecture and a high enough version. Unsatisfied dependencies are
 * mapped back to the installer's own dependency entries for download, and those without an entry
 * are reported as missing. Any failure other than a cancel of the token falls back to every
 * installer dependency that suits the process architecture.
 */
using QuareFen.Core.Contracts.Interfaces;
using System.Xml.Linq;
using Windows.Management.Deployment;
using Windows.System;
using QuareFen.Windows;
using System.Runtime.InteropServices;

namespace QuareFen.Packages
{
    public class PackageDependenciesService
    {
        private readonly ILogger logger;
        /// <summary>
        /// Identifies ExternalDependency elements by full name. PackageDependency elements are
        /// matched by local name alone, in any namespace.
        /// </summary>
        private readonly XNamespace win32dependencies = "http://schemas.microsoft.com/appx/manifest/externaldependencies";
        /// <summary>
        /// The Optional attribute of a PackageDependency is read in this namespace, while an
        /// ExternalDependency reads an unqualified Optional attribute.
        /// </summary>
        private readonly XNamespace uap6namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/6";
        public PackageDependenciesService(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Raised once per unsatisfied dependency that has no entry in the installer's
        /// DependencyPackages, except for WebView2 dependencies.
        /// </summary>
        public event EventHandler<DependencyPackageMissingFromAppInstallerEventArgs>? OnDependencyPackageMissingFromAppInstaller;
        /// <summary>
        /// Raised with the exception when the manifest-based lookup fails for any reason other than
        /// a cancel of the token. The result then comes from the fallback below.
        /// </summary>
        public event EventHandler<Exception>? OnGetDependencyPackagesError;

        /// <summary>
        /// Fetches package dependencies based on the app installer and AppxManifest, and requires internet connection.
        /// Obviously without internet connection it's impossible to stream the package mentiond in the app installer and the current main package,
        /// therefore the current implementation returns the list of dependency package types straight away (if the list can be fetched).
        /// </summary>
        public async Task<PackageDependencies> GetPackageDependenciesNeededToInstallAsync(AppInstaller installer, CancellationToken cancellationToken)
        {
            try
            {
                // Errors are logged and raised through OnGetDependencyPackagesError, not rethrown.
                // Callers always get a result, unless they cancel the token.
                return await GetPackageDependenciesNeededToInstallAsyncInternal(installer, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) when (!(e is OperationCanceledException && cancellationToken.IsCancellationRequested))
            {
                logger.LogError(e);
                OnGetDependencyPackagesError?.Invoke(this, e);
            }

            // This fallback runs after any failure in the lookup but a cancel of the token. It
            // returns every installer dependency for this architecture, so the caller may download
            // packages that are already installed. Entries with an unrecognised architecture
            // string map to Unknown and are always dropped.
            var allDependenciesFromAppInstaller = installer.DependencyPackages.Where(p => IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(ConvertToPackageArchitecture(p.ProcessorArchitecture))).ToList();

            logger.LogWarn(
                $@"Unable to fetch AppxManifest packages due to an error. As a result, we cannot determine if the required dependencies are installed. 
                Falling back to returning all dependency URLs from the AppInstaller for the current architecture.
                Packages:
                {string.Join(",\n", allDependenciesFromAppInstaller.Select(x => $"Name: '{x.Name}', Version: '{x.Version}'"))}");
            // The fallback reports no missing dependencies, because no manifest was read to
            // discover any.
            return new PackageDependencies(allDependenciesFromAppInstaller, new List<AppxManifestDependency>());
        }

        private async Task<PackageDependencies> GetPackageDependenciesNeededToInstallAsyncInternal(AppInstaller installer, CancellationToken cancellationToken)
        {
            // The bundle URI is preferred over the package URI. If neither is set, the exception
            // thrown here is caught by the public method, which then uses the fallback.
            var packageUri = installer.MainBundle?.Uri ?? installer.MainPackage?.Uri;
            if (packageUri is null)
            {
                throw new System.ArgumentNullException(nameof(packageUri));
            }

            logger.LogDebug($"DependencyPackages: Starting to retrieve dependency packages from AppxManifest for the main package at URI '{packageUri}'.");
            // If reading any one manifest fails, main or optional, the whole lookup is aborted,
            // and dependencies gathered so far are discarded.
            List<AppxManifestDependency> apxDependencies = await GetAppxManifestDependenciesAsync(packageUri, cancellationToken).ConfigureAwait(false);
            logger.LogInfo(
                $@"DependencyPackages: Retrieved AppxManifest dependencies for package at URI '{packageUri}':
                {string.Join(",\n", apxDependencies.Select(x => $"Name: '{x.Name}', MinVersion: '{x.MinVersion}'"))}");

            foreach (var optionalPackage in installer.OptionalPackages)
            {
                logger.LogDebug($"DependencyPackages: Starting to retrieve dependency packages from AppxManifest for the optional package at URI '{optionalPackage.Uri}'.");
                var optionalPackageDependencies = await GetAppxManifestDependenciesAsync(optionalPackage.Uri, cancellationToken).ConfigureAwait(false);
                apxDependencies.AddRange(optionalPackageDependencies);
                logger.LogInfo(
                    $@"DependencyPackages: Retrieved AppxManifest dependencies for optional package at URI '{optionalPackage.Uri}':
                    {string.Join(",\n", optionalPackageDependencies.Select(x => $"Name: '{x.Name}', MinVersion: '{x.MinVersion}'"))}");
            }

            // Groups by Name only, so entries with the same name from different publishers
            // collapse into one, keeping the publisher of the highest version. For example, if the
            // main package needs X 1.2 and an optional package needs X 1.5, only X 1.5 is checked.
            // On equal versions the stable sort keeps the first one seen, so main-package entries
            // win.
            var distinctDependencyPackagesWithHighestMinVersion = apxDependencies
                .GroupBy(dep => dep.Name)
                .Select(group => group.OrderByDescending(dep => dep.MinVersion).First())
                .ToList();
            logger.LogInfo(
                $@"DependencyPackages: Identified distinct dependency packages with the highest required MinVersion:
                {string.Join(",\n", distinctDependencyPackagesWithHighestMinVersion.Select(x => $"Name: '{x.Name}', MinVersion: '{x.MinVersion}'"))}");

            // Queries are made for the current user only.
            var packageManager = new PackageManager();
            var missingDependencies = new List<AppxManifestDependency>();
            foreach (var dependency in distinctDependencyPackagesWithHighestMinVersion)
            {
                logger.LogInfo($"Checking installed packages for dependency with Name: '{dependency.Name}' and MinVersion: '{dependency.MinVersion}'.");

                // An empty user security ID selects the current user. The search is narrowed to
                // the dependency's name and publisher across all the listed package types.
                var installedPackages = packageManager.FindPackagesForUserWithPackageTypes(string.Empty, dependency.Name, dependency.Publisher,
                    global::Windows.Management.Deployment.PackageTypes.Main | global::Windows.Management.Deployment.PackageTypes.Framework | global::Windows.Management.Deployment.PackageTypes.Resource |
                    global::Windows.Management.Deployment.PackageTypes.Bundle | global::Windows.Management.Deployment.PackageTypes.Xap | global::Windows.Management.Deployment.PackageTypes.Optional);

                var installedPackagesInfo = installedPackages.Select(p => $"Name: '{p.Id.Name}', Version: '{p.Id.Version}', Architecture: '{p.Id.Architecture}'").ToList();

                if (installedPackagesInfo.Any())
                {
                    logger.LogInfo($"Installed packages for '{dependency.Name}':\n{string.Join("\n", installedPackagesInfo)}");
                }
                else
                {
                    logger.LogInfo($"No installed packages found for '{dependency.Name}'.");
                }

                // A dependency counts as satisfied by the first installed package whose
                // architecture suits this process and whose version is at least MinVersion. For
                // example, with MinVersion 14.0.30704.0 in an x64 process, an installed x86
                // 14.0.33519.0 is skipped, so the dependency stays missing.
                var found = false;
                foreach (var package in installedPackages)
                {
                    if (!IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(package.Id.Architecture))
                    {
                        logger.LogDebug($"Skipping package '{package.Id.Name}' with architecture '{package.Id.Architecture}' as it does not match the current machine's architecture.");
                        continue;
                    }

                    if (package.Id.Version.ToSystemVersion() >= dependency.MinVersion)
                    {
                        logger.LogDebug($"Package '{package.Id.Name}' with version '{package.Id.Version}' satisfies the MinVersion requirement.");
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    logger.LogInfo($"DependencyPackages: Dependency package with Name: '{dependency.Name}' and MinVersion: '{dependency.MinVersion}' " +
                        $"is either not installed or has a MinVersion lower than the minimum required one.");
                    missingDependencies.Add(dependency);
                }
            }

            // dependencyPackages collects installer entries to download. missingPackages collects
            // manifest dependencies for which the installer offers nothing suitable.
            var dependencyPackages = new List<DependencyPackage>();
            var missingPackages = new List<AppxManifestDependency>();
            foreach (var missingDependency in missingDependencies)
            {
                // Only the first installer entry with the same name and publisher that suits this
                // machine's architecture is used.
                var dependencyPackageFromAppInstaller = installer.DependencyPackages.FirstOrDefault(dep => dep.Name == missingDependency.Name && dep.Publisher == missingDependency.Publisher
                    && IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(ConvertToPackageArchitecture(dep.ProcessorArchitecture)));
                if(dependencyPackageFromAppInstaller is not null)
                {
                    dependencyPackages.Add(dependencyPackageFromAppInstaller);
                    continue;
                }

                missingPackages.Add(missingDependency);
                // A WebView2 dependency without an installer entry is still returned as missing,
                // but it raises no event and logs no error.
                if (!missingDependency.IsWebView2)
                {
                    OnDependencyPackageMissingFromAppInstaller?.Invoke(this, new DependencyPackageMissingFromAppInstallerEventArgs(missingDependency.Name, missingDependency.Publisher));
                    logger.LogError($"Dependency package not found for {missingDependency.Name}, {missingDependency.Publisher}");
                }
            }

            return new PackageDependencies(dependencyPackages, missingPackages);
        }

        private static ProcessorArchitecture ConvertToPackageArchitecture(string packageArchitectureString)
        {
            // Lowercasing makes the match case-insensitive, so "X64" maps to X64. Any other text,
            // such as "x64 " with a trailing space, maps to Unknown, which never matches a
            // machine.
            switch (packageArchitectureString.ToLower())
            {
                case "x86":
                    return ProcessorArchitecture.X86;

                case "arm":
                    return ProcessorArchitecture.Arm;

                case "arm64":
                    return ProcessorArchitecture.Arm64;

                case "x64":
                    return ProcessorArchitecture.X64;

                case "neutral":
                    return ProcessorArchitecture.Neutral;

                default:
                    return ProcessorArchitecture.Unknown;
            }
        }

        private static bool IsPackageProcessorArchitectureMatchingCurrentMachineProcessorArchitecture(ProcessorArchitecture processorArchitecture)
        {
            // The running process's architecture is used, not the operating system's. An x86
            // process on x64 Windows therefore accepts only x86 and neutral packages.
            var currentMachineArchitecture = RuntimeInformation.ProcessArchitecture;

            // Neutral packages suit every process.
            if (processorArchitecture == ProcessorArchitecture.Neutral)
                return true;

            if (processorArchitecture == ProcessorArchitecture.X64 && currentMachineArchitecture == Architecture.X64)
                return true;

            if (processorArchitecture == ProcessorArchitecture.X86 && currentMachineArchitecture == Architecture.X86)
                return true;

            // Arm packages match any Arm process, including Arm64. Arm64 packages match only
            // Arm64 processes.
            if (processorArchitecture == ProcessorArchitecture.Arm64 && currentMachineArchitecture == Architecture.Arm64)
                return true;

            if (processorArchitecture == ProcessorArchitecture.Arm)
            {
                switch (currentMachineArchitecture)
                {
                    case Architecture.Arm:
                    case Architecture.Armv6:
                    case Architecture.Arm64:
                        return true;
                }
            }

            // Unknown, and every other pairing (for example an x64 package in an Arm64 process),
            // does not match.
            return false;
        }

        private async Task<List<AppxManifestDependency>> GetAppxManifestDependenciesAsync(Uri packageUri, CancellationToken cancellationToken)
        {
            // The stream is disposed by the using declaration once ExtractAppxManifestDependencies
            // has parsed it synchronously.
            var reader = new AppxManifestReader(logger);
            using Stream xmlStream = await reader.GetAppxManifestFromMsix(packageUri, cancellationToken).ConfigureAwait(false);
            return ExtractAppxManifestDependencies(xmlStream);
        }

        private List<AppxManifestDependency> ExtractAppxManifestDependencies(Stream xmlStream)
        {
            var doc = XDocument.Load(xmlStream);
            // Descendants scans the whole document, so matching elements count wherever they are
            // nested.
            return doc.Descendants()
                .Where(e => e.Name.LocalName == "PackageDependency" || e.Name == win32dependencies + "ExternalDependency")
                .Select(ConvertPackageDependencyXmlElement)
                .ToList();
        }

        private AppxManifestDependency ConvertPackageDependencyXmlElement(XElement element)
        {
            DependencyType dependencyType;
            // Mirrors the filter in ExtractAppxManifestDependencies, so the throw is reached only
            // if this is called with some other element.
            if (element.Name.LocalName == "PackageDependency")
                dependencyType = DependencyType.PackageDependency;
            else if (element.Name == win32dependencies + "ExternalDependency")
                dependencyType = DependencyType.ExternalDependency;
            else
                throw new InvalidOperationException($"Unsupported element: {element.Name}");

            bool isOptional;
            if (dependencyType == DependencyType.PackageDependency)
            {
                // TryParse leaves isOptional false when the attribute is absent or is not "true"
                // or "false" (case-insensitive).
                bool.TryParse((string?)element.Attribute(uap6namespace + "Optional"), out isOptional);
            }
            else
            {
                bool.TryParse((string?)element.Attribute("Optional"), out isOptional);
            }

            // A missing Name or Publisher becomes an empty string, which then takes part in
            // grouping and installed-package lookups as is.
            var name = (string?)element.Attribute("Name") ?? string.Empty;
            var publisher = (string?)element.Attribute("Publisher") ?? string.Empty;

            System.Version version;
            // A missing or unparsable MinVersion becomes 0.0, so any installed package with a
            // suitable architecture satisfies it.
            version = System.Version.TryParse((string?)element.Attribute("MinVersion"), out var versionResult) ? versionResult : new System.Version();

            return new AppxManifestDependency(dependencyType, name, publisher, isOptional, version);
        }
    }
}
