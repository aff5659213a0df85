/*
 * Keeps the desktop shortcuts of a package's applications in step with the registry records that
 * track them. EnsureShortcuts reads the manifest's shortcut extensions and snapshots the records
 * of other versions of the same family. It then removes the shortcut files and records of those
 * versions, and of optional packages no longer installed. Finally it creates or records one
 * shortcut per application. Most deletion and registry-write steps catch and log exceptions rather
 * than throwing, so one failed step does not stop the others.
 */
using System.IO;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Appx
{
    internal class PackageDesktopShortcuts
    {
        private readonly IPackageDesktopShortcutsRegistry packageDesktopShortcutsRegistry;
        private readonly ILogger logger;
        private readonly IDesktopShortcutPackageInfo desktopShortcutPackageInfo;
        /// <summary>
        /// Identity of the package being processed: its family name, full name and version, which
        /// are compared against stored records.
        /// </summary>
        private readonly IRegistryPackageInfo packageInfo;


        public PackageDesktopShortcuts(IPackageDesktopShortcutsRegistry packageDesktopShortcutsRegistry, ILogger logger, IDesktopShortcutPackageInfo desktopShortcutPackageInfo, IRegistryPackageInfo packageInfo)
        {
            this.packageDesktopShortcutsRegistry = packageDesktopShortcutsRegistry;
            this.logger = logger;
            this.desktopShortcutPackageInfo = desktopShortcutPackageInfo;
            this.packageInfo = packageInfo;
        }

        /// <summary>
        /// Creates package application entries shortcuts on desktop if does not already exist.
        /// <para>It checks if the shortcut info for every package application has been stored in registry. If the shortcut info is not found in registry, a new shortcut is created.</para>
        /// <para>Also, user deletion is checked: If the user deleted the desktop shortcut by itself, the application will save to registry this info and not create a new shortcut at later installations.</para>
        /// <para>Last, but not least, this method also cleans-up the no longer needed package desktop shortcuts from desktop and from registry.</para>
        /// <para>(e.g one apx package can have 2 or more versions existing simultaneously on the operating system, and will delete all the desktop shortcut info and actual desktop shortcut referring those old versions). We do this, to avoid desktop shortcut "pollution"</para>
        /// </summary>
        public void EnsureShortcuts()
        {
            // The manifest is read again from the install location on each call; the shared
            // AppxManifest.CurrentPackage is not used.
            AppxManifestParser windowsAppManifestParser = new(desktopShortcutPackageInfo.InstalledLocation);
            var shortcutExtensions = windowsAppManifestParser.GetWindowShortcutExtensions();
            // The snapshot is made into a list before cleanup runs. Cleanup deletes these
            // other-version records and their shortcut files, so a later snapshot would lose the
            // user-deletion history. IsUserDeleted is true when the recorded shortcut file no
            // longer exists; File.Exists also returns false for a null path.
            var previousRegistryShortcutInfos = packageDesktopShortcutsRegistry.GetPreviousShortcutInfos(packageInfo).Select(x =>
                new ShortcutInfo(x, !File.Exists(x.ShortcutPath)))
                .ToList();

            CleanUpOldPackageVersionsShortcuts();
            CleanupUninstalledOptionalPackageShortcuts();

            // Read after cleanup has tried to remove other versions' records. A null result means
            // no record exists yet; the first StoreShortcutInRegistry call creates one and returns
            // it through ref.
            PackageRegistry? packageRegistry = packageDesktopShortcutsRegistry.GetPackageRegistries(packageInfo.FamilyName).FirstOrDefault();

            foreach (var shortcutExtension in shortcutExtensions)
            {
                // Matches by application Id in the snapshot. The snapshot is ordered newest
                // version first, so the first match is the most recent earlier record.
                ShortcutInfo? previousShortcutInfo = previousRegistryShortcutInfos.FirstOrDefault(x => x.RegistryShortcutInfo.AppId == shortcutExtension.ApplicationId);

                // No shortcut is created, and the manifest's File is recorded instead, in two
                // cases: a previous record shows the user deleted the shortcut, or the current
                // version already has a path recorded. Only otherwise is a shortcut created and
                // its saved full name recorded.
                if (previousShortcutInfo == null || !previousShortcutInfo.IsUserDeleted)
                {
                    // if the user has not deleted the desktop shortcut
                    if (!IsShortcutAlreadyCreatedForPackage(packageRegistry, shortcutExtension.ApplicationId))
                    {
                        string shortcutFullName = CreateDesktopShortcut(shortcutExtension);
                        StoreShortcutInRegistry(ref packageRegistry, shortcutFullName, shortcutExtension.ApplicationId);
                        continue;
                    }
                }

                StoreShortcutInRegistry(ref packageRegistry, shortcutExtension.File, shortcutExtension.ApplicationId);
            }
        }

        private void CleanupUninstalledOptionalPackageShortcuts()
        {
            // Cleanup runs only when the package has at least one optional dependency. In that
            // case every record whose family is neither this package's nor one of those optional
            // families is deleted together with its shortcuts. With no optional dependencies,
            // records of other families are left alone.
            var installedOptionalPackagesFamilyNames = desktopShortcutPackageInfo.OptionalPackagesFamilyNames;

            if (installedOptionalPackagesFamilyNames.Any())
            {
                foreach (var packageRegistry in this.packageDesktopShortcutsRegistry.GetPackageRegistries())
                {
                    if (packageRegistry.PackageInfo.FamilyName != this.packageInfo.FamilyName && !installedOptionalPackagesFamilyNames.Contains(packageRegistry.PackageInfo.FamilyName))
                    {
                        DeleteApplicationsAndPackageRegistry(packageRegistry);
                    }
                }
            }
        }

        /// <summary>
        /// An application counts as having a shortcut when its record has a non-null ShortcutPath.
        /// Any exception while reading counts as no shortcut, which makes the caller create a new
        /// one.
        /// </summary>
        private bool IsShortcutAlreadyCreatedForPackage(PackageRegistry? packageRegistry, string appId)
        {
            try
            {
                if (packageRegistry != null)
                {
                    var applicationRegistry = packageRegistry.Applications.FirstOrDefault(x => x.AppId == appId);

                    if (applicationRegistry != null)
                    {
                        return applicationRegistry.ShortcutPath != null;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return false;
            }
        }

        private string CreateDesktopShortcut(WindowsShortcutExtension windowsShortcutExtension)
        {
            // Creates a shortcut to desktop through the WScript COM interfaces
            dynamic shellApplicationInstance = Activator.CreateInstance(Type.GetTypeFromCLSID(Guid.Parse("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            // The COM object is used late-bound through dynamic, so member names are resolved only
            // at run time. Nothing here catches a failure, so it propagates out of
            // EnsureShortcuts.
            var createdShortcut = shellApplicationInstance.CreateShortcut(windowsShortcutExtension.File);
            createdShortcut.TargetPath = windowsShortcutExtension.ExecutionAliasAbsolutePath;
            createdShortcut.WorkingDirectory = string.Empty;
            createdShortcut.IconLocation = windowsShortcutExtension.Icon;
            createdShortcut.Save();
            return createdShortcut.FullName;
        }

        /// <summary>
        /// Taking the record by ref lets the first call create the package record and hand it back,
        /// so later applications in the same loop reuse it. An empty path or application Id throws
        /// before the try block; the parser turns a missing Id into an empty string.
        /// </summary>
        private void StoreShortcutInRegistry(ref PackageRegistry? packageRegistry, string shortcutFullName, string appId)
        {
            if (string.IsNullOrEmpty(shortcutFullName))
            {
                throw new ArgumentException($"'{nameof(shortcutFullName)}' cannot be null or empty.", nameof(shortcutFullName));
            }

            if (string.IsNullOrEmpty(appId))
            {
                throw new ArgumentException($"'{nameof(appId)}' cannot be null or empty.", nameof(appId));
            }

            try
            {
                if (packageRegistry == null)
                {
                    packageRegistry = packageDesktopShortcutsRegistry.CreatePackageRegistry(this.packageInfo.FullName);
                }

                // Reuses the application's record when one exists and otherwise creates it. The
                // path value is overwritten in either case.
                ApplicationRegistry? applicationRegistry = packageRegistry.Applications.Where(x => x.AppId == appId).FirstOrDefault();

                if (applicationRegistry is null)
                {
                    applicationRegistry = packageRegistry.CreateApplicationRegistry(appId);
                }

                applicationRegistry.ShortcutPath = shortcutFullName;
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        private void CleanUpOldPackageVersionsShortcuts()
        {
            try
            {
                // Versions are compared as strings for inequality only, so records of every other
                // version, older or newer, are removed.
                var previousPackages = packageDesktopShortcutsRegistry.GetPackageRegistries(packageInfo.FamilyName);

                foreach (var previousPackage in previousPackages)
                {
                    if (previousPackage.PackageInfo.Version != packageInfo.Version)
                    {
                        DeleteApplicationsAndPackageRegistry(previousPackage);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Each application is cleaned up on its own. The package key is removed only if nothing is
        /// left under it afterwards.
        /// </summary>
        private void DeleteApplicationsAndPackageRegistry(PackageRegistry packageRegistry)
        {
            foreach (ApplicationRegistry applicationRegistry in packageRegistry.Applications)
            {
                DeleteShortcutAndApplicationRegistry(applicationRegistry);
            }

            try
            {
                packageRegistry.DeleteIfEmpty();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        private void DeleteShortcutAndApplicationRegistry(ApplicationRegistry applicationRegistry)
        {
            // The file is deleted only when a recorded path exists on disk. Each of the three
            // steps has its own try block, so a failure in one does not skip the next.
            if (!string.IsNullOrEmpty(applicationRegistry.ShortcutPath) && File.Exists(applicationRegistry.ShortcutPath))
            {
                try
                {
                    File.Delete(applicationRegistry.ShortcutPath);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }

            try
            {
                applicationRegistry.DeleteShortcutPathValue();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            try
            {
                applicationRegistry.DeleteIfEmpty();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Pairs a stored record with whether its shortcut file was missing when the snapshot was
        /// taken.
        /// </summary>
        private record ShortcutInfo(RegistryShortcutInfo RegistryShortcutInfo, bool IsUserDeleted);
    }
}
