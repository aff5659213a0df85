/*
 * Decides whether related products are installed from two sources: registry entries read through
 * QuarefenRegistries, and packages found by family name for the current user. Each product has a
 * pair of sideloading family names and a pair of Store family names. The public checks combine
 * these in different ways. There are sideloading-only checks, checks over every channel, checks
 * for one deployment type, and tuple results that keep the registry and package answers apart.
 * Package lookups return false below Windows 10 and on any PackageManager error, which is logged,
 * so callers get false and never an exception.
 */
using System;
using System.Linq;
using MiraLor.Utils;
using QuareFen.Logging;
using QuareFen.Modules;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Installations;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace MiraLor.Installations
{
    public class InstallationChecker : IAppInstallStateChecker
    {
        private readonly QuarefenRegistries registries;

        public InstallationChecker()
        {
            registries = new QuarefenRegistries();
        }

        public bool IsDraraTorInstalled()
        {
            // These are the sideloading family names, the same ones
            // IsDraraTorSideLoadingInstalled checks; Store packages are not counted here.
            return IsPackageInstalled("QuareFen.DraraTor_bvgb55c3tfatp")
                   || IsPackageInstalled("QuareFen.DraraTor_87zyngj3ancnj");
        }

        /// <summary>
        /// Only the sideloading GalleTra family names are checked; registry and Store installs do
        /// not count here.
        /// </summary>
        public bool IsGalleTraInstalled()
        {
            return IsGalleTraSideLoadingInstalled();
        }

        /// <summary>
        /// Any module other than GalleTra or SynchronizerModule falls back to the office check.
        /// </summary>
        public bool IsElranexProductInstalled(Modules module)
        {
            var isElranexInstalled = false;

            if (module == Modules.GalleTra)
            {
                isElranexInstalled = IsGalleTraInstalled();
            }
            else if (module == Modules.SynchronizerModule)
            {
                // Unlike the other two branches, this one also counts a registry install and the
                // Store office packages (see IsAnyTelreZoPackageInstalled).
                isElranexInstalled = IsTelreZoInstalled();
            }
            else
            {
                isElranexInstalled = IsDraraTorInstalled();
            }

            return isElranexInstalled;
        }

        /// <summary>
        /// Broader than IsElranexProductInstalled: registry installs and both distribution channels
        /// count.
        /// </summary>
        public bool IsAnyProductInstalled(Modules module)
        {
            bool isInstalled;
            if (module == Modules.GalleTra)
            {
                isInstalled = IsAnyPDFExtraInstalled();
            }
            else if (module == Modules.SynchronizerModule)
            {
                isInstalled = IsTelreZoAppInstalled();
            }
            else
            {
                isInstalled = IsAnyOfficeSuiteInstalled();
            }

            return isInstalled;
        }

        private bool IsTelreZoAppInstalled()
        {
            // The || chain stops at the first hit, so package lookups run only when the registry
            // reports nothing. The Store office packages are not counted here, unlike in
            // IsTelreZoInstalled.
            return registries.IsTelreZoInstalled()
                   || IsTelreZoMSStorePackageInstalled()
                   || IsTelreZoSideLoadingPackageInstalled();
        }

        /// <summary>
        /// Both sources are always queried, so callers can tell a registry install from a package
        /// install, or see both at once.
        /// </summary>
        public (bool registryInstalled, bool packageInstalled) IsPdfExtraInstalled()
        {
            bool registry = registries.IsPDFExtraInstalled();
            bool package = IsAnyPdfExtraPackageInstalled();

            return (registry, package);
        }

        public bool IsAnyPDFExtraInstalled()
        {
            return registries.IsPDFExtraInstalled()
                   || IsAnyPdfExtraPackageInstalled();
        }

        /// <summary>
        /// The Store and sideloading types each check only their own family names; any other
        /// deployment type falls back to the registry alone.
        /// </summary>
        public bool IsPdfExtraInstalled(DeploymentType deploymentType)
        {
            if (deploymentType.IsMicrosoftStore())
            {
                return IsPdfExtraMsStorePackageInstalled();
            }
            if (deploymentType.IsSideLoading())
            {
                return IsPdfExtraSideLoadingPackageInstalled();
            }

            return registries.IsPDFExtraInstalled();
        }

        /// <summary>
        /// Either a registry entry or any package that IsAnyTelreZoPackageInstalled accepts makes
        /// this true.
        /// </summary>
        public bool IsTelreZoInstalled()
        {
            var registry = registries.IsTelreZoInstalled();
            var package = IsAnyTelreZoPackageInstalled();
            return registry || package;
        }

        public bool IsTelreZoInstalled(DeploymentType deploymentType)
        {
            if (deploymentType.IsMicrosoftStore())
            {
                return IsTelreZoMSStorePackageInstalled();
            }
            if (deploymentType.IsSideLoading())
            {
                return IsTelreZoSideLoadingPackageInstalled();
            }

            return registries.IsTelreZoInstalled();
        }

        /// <summary>
        /// The package half looks only at the Store office family names, so a sideloaded DraraTor
        /// package leaves it false.
        /// </summary>
        public (bool registryInstalled, bool packageInstalled) IsOfficeSuiteInstalled()
        {
            bool registry = registries.IsOfficeSuiteInstalled();
            bool package = IsOfficeSuiteMSStorePackageInstalled();

            return (registry, package);
        }

        /// <summary>
        /// True for a registry install or for an office package from either the Store or the
        /// sideloading channel.
        /// </summary>
        public bool IsAnyOfficeSuiteInstalled()
        {
            return registries.IsOfficeSuiteInstalled()
                   || IsAnyOfficeSuitePackageInstalled();
        }

        public bool IsOfficeSuiteInstalled(DeploymentType deploymentType)
        {
            if (deploymentType.IsMicrosoftStore())
            {
                return IsOfficeSuiteMSStorePackageInstalled();
            }
            if (deploymentType.IsSideLoading())
            {
                // Uses the same sideloading family-name pair that IsDraraTorInstalled checks.
                return IsDraraTorSideLoadingInstalled();
            }
    
            return registries.IsOfficeSuiteInstalled();
        }

        /// <summary>
        /// On false the out package is always null; on true it holds the first package found for
        /// that family name.
        /// </summary>
        public bool FindPackage(string familyName, out Package? package)
        {
            return FindPackageCore(familyName, out package);
        }

        private static bool FindPackageCore(string familyName, out Package? package)
        {
            // A new PackageManager is created on each lookup and nothing is cached, so every check
            // queries the system again.
            var packageManager = new PackageManager();
            try
            {
                package = packageManager.FindPackagesForUser(string.Empty, familyName).FirstOrDefault();
                return package != null;
            }
            catch (Exception ex)
            {
                // The full exception text is logged and then swallowed, so a failed query reads as
                // not installed.
                Log.WriteError(nameof(InstallationChecker), ex.ToString());
            }

            package = null;
            return false;
        }

        private bool IsPackageInstalled(string familyName)
        {
            bool isPackageInstalled;
            // Below Windows 10 the package query is skipped and every package check reports false.
            if (Windows10Detector.IsWindows10OrHigher())
            {
                isPackageInstalled = HasPackage(familyName);
            }
            else
            {
                isPackageInstalled = false;
            }

            return isPackageInstalled;
        }

        private bool HasPackage(string familyName)
        {
            return FindPackageCore(familyName, out _);
        }

        private bool IsAnyOfficeSuitePackageInstalled()
        {
            return IsOfficeSuiteMSStorePackageInstalled()
                   || IsDraraTorSideLoadingInstalled();
        }

        private bool IsAnyPdfExtraPackageInstalled()
        {
            return IsPdfExtraMsStorePackageInstalled()
                   || IsPdfExtraSideLoadingPackageInstalled();
        }

        /// <summary>
        /// The Store office family names count as TelreZo packages here, so an office Store install
        /// alone makes this true.
        /// </summary>
        private bool IsAnyTelreZoPackageInstalled()
        {
            return IsOfficeSuiteMSStorePackageInstalled()
                || IsTelreZoMSStorePackageInstalled()
                || IsTelreZoSideLoadingPackageInstalled();
        }

        /// <summary>
        /// Across products, the sideloading checks share the same two suffixes after the
        /// underscore, and the Store checks share a third. Names are tried in order and the first
        /// hit ends the check.
        /// </summary>
        private bool IsDraraTorSideLoadingInstalled()
        {
            return IsPackageInstalled("QuareFen.DraraTor_bvgb55c3tfatp")
                   || IsPackageInstalled("QuareFen.DraraTor_87zyngj3ancnj");
        }

        private bool IsGalleTraSideLoadingInstalled()
        {
            return IsPackageInstalled("QuareFen.GalleTra_bvgb55c3tfatp")
                   || IsPackageInstalled("QuareFen.GalleTra_87zyngj3ancnj");
        }

        private bool IsOfficeSuiteMSStorePackageInstalled()
        {
            return IsPackageInstalled("QuareFen.DraraTor_8m57vzdwnbybp")
                   || IsPackageInstalled("QuareFen.OfficeSuiteFreeTest_8m57vzdwnbybp");
        }

        private bool IsTelreZoSideLoadingPackageInstalled()
        {
            return IsPackageInstalled("QuareFen.TelreZoSync_bvgb55c3tfatp")
                   || IsPackageInstalled("QuareFen.TelreZoSync_87zyngj3ancnj");
        }

        private bool IsTelreZoMSStorePackageInstalled()
        {
            return IsPackageInstalled("QuareFen.TelreZo_8m57vzdwnbybp")
                   || IsPackageInstalled("QuareFen.TelreZoTest_8m57vzdwnbybp");
        }

        /// <summary>
        /// Same family names as IsGalleTraSideLoadingInstalled.
        /// </summary>
        private bool IsPdfExtraSideLoadingPackageInstalled()
        {
            return IsPackageInstalled("QuareFen.GalleTra_bvgb55c3tfatp")
                   || IsPackageInstalled("QuareFen.GalleTra_87zyngj3ancnj");
        }

        private bool IsPdfExtraMsStorePackageInstalled()
        {
            return IsPackageInstalled("QuareFen.GalleTra_8m57vzdwnbybp")
                   || IsPackageInstalled("QuareFen.PdfExtraTest_8m57vzdwnbybp");
        }
    }
}
