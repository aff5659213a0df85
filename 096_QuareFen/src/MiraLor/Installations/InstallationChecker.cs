/*
 * Answers whether the suite's products are installed by combining registry records from
 * ProductRegistries with lookups of Windows app packages for the current user. Each product has
 * Store package families and sideloaded package families, and the module-based methods map
 * PdfExtra to the GalleTra checks, Drive to the TelreZo checks and every other module to the
 * office suite checks. Package lookups go through IsPackageInstalled, which answers false below
 * Windows 10, and FindPackageCore, which logs and swallows any exception. Overloads taking a
 * DeploymentType test Store first, then sideloading, and otherwise fall back to the registry.
 */
using QuareFen.Logging;
using QuareFen.Modules;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Installations;
using QuareFen.Windows.Registries;
using MiraLor.Utils;
using System;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace MiraLor.Installations
{
    public class InstallationChecker : IAppInstallStateChecker
    {
        private readonly ProductRegistries registries;

        public InstallationChecker(ProductRegistries registries)
        {
            this.registries = registries;
        }

        public bool IsDraraTorInstalled()
        {
            // Checks the same two package families as IsDraraTorSideLoadingInstalled.
            return IsPackageInstalled("QuareFen.DraraTor_bvgb55c3tfatp") || IsPackageInstalled("QuareFen.DraraTor_87zyngj3ancnj");
        }

        public bool IsGalleTraInstalled()
        {
            return IsGalleTraSideLoadingInstalled();
        }

        /// <summary>
        /// PdfExtra and the default branch look only at sideloaded GalleTra or DraraTor packages,
        /// but the Drive branch goes through IsTelreZoInstalled, which also reads the registry.
        /// </summary>
        public bool IsElranexProductInstalled(Modules module)
        {
            bool isInstalled = false;

            if (module == Modules.PdfExtra)
            {
                isInstalled = IsGalleTraInstalled();
            }
            else if (module == Modules.Drive)
            {
                isInstalled = IsTelreZoInstalled();
            }
            else
            {
                isInstalled = IsDraraTorInstalled();
            }

            return isInstalled;
        }

        /// <summary>
        /// Broadest check per module: a registry record, a Store package or a sideloaded package
        /// each counts.
        /// </summary>
        public bool IsAnyProductInstalled(Modules module)
        {
            bool isInstalled;

            if (module == Modules.PdfExtra)
            {
                isInstalled = IsAnyPDFExtraInstalled();
            }
            else if (module == Modules.Drive)
            {
                isInstalled = IsTelreZoAppInstalled();
            }
            else
            {
                isInstalled = IsAnyOfficeSuiteInstalled();
            }

            return isInstalled;
        }

        /// <summary>
        /// Unlike IsTelreZoInstalled, an office suite Store package does not count here.
        /// </summary>
        private bool IsTelreZoAppInstalled()
        {
            return registries.IsTelreZoInstalled() || IsTelreZoMSStorePackageInstalled() || IsTelreZoSideLoadingPackageInstalled();
        }

        /// <summary>
        /// Reports the two sources separately; the MsStore flag is also true for sideloaded
        /// PdfExtra packages, since it goes through IsAnyPdfExtraPackageInstalled.
        /// </summary>
        public (bool Registry, bool MsStore) IsPdfExtraInstalled()
        {
            var inRegistry = registries.IsPDFExtraInstalled();
            var inMsStore = IsAnyPdfExtraPackageInstalled();
            return (inRegistry, inMsStore);
        }

        public bool IsAnyPDFExtraInstalled()
        {
            return registries.IsPDFExtraInstalled() || IsAnyPdfExtraPackageInstalled();
        }

        /// <summary>
        /// A deployment type that is neither Store nor sideloading falls through to the registry,
        /// so a package of either kind is then ignored.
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
        /// The package side also counts an office suite Store package, so TelreZo reads as
        /// installed whenever such a package exists.
        /// </summary>
        public bool IsTelreZoInstalled()
        {
            var isInScope2Xml = registries.IsTelreZoInstalled();
            var isInPackagesList = IsAnyTelreZoPackageInstalled();

            return isInScope2Xml || isInPackagesList;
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
        /// Here the MsStore flag covers Store packages only; sideloaded DraraTor packages are not
        /// included.
        /// </summary>
        public (bool Registry, bool MsStore) IsOfficeSuiteInstalled()
        {
            var inRegistry = registries.IsOfficeSuiteInstalled();
            var inMsStore = IsOfficeSuiteMSStorePackageInstalled();
            return (inRegistry, inMsStore);
        }

        public bool IsAnyOfficeSuiteInstalled()
        {
            return registries.IsOfficeSuiteInstalled() || IsAnyOfficeSuitePackageInstalled();
        }

        public bool IsOfficeSuiteInstalled(DeploymentType deploymentType)
        {
            if (deploymentType.IsMicrosoftStore())
            {
                return IsOfficeSuiteMSStorePackageInstalled();
            }

            if (deploymentType.IsSideLoading())
            {
                // Looking at drarator sideloading
                return IsDraraTorSideLoadingInstalled();
            }

            return registries.IsOfficeSuiteInstalled();
        }

        /// <summary>
        /// Public wrapper without the Windows 10 gate of IsPackageInstalled; on any lookup failure
        /// the error is logged, package is set to null and false is returned.
        /// </summary>
        public bool FindPackage(string familyName, out Package? package)
        {
            return FindPackageCore(familyName, out package);
        }

        private static bool FindPackageCore(string familyName, out Package? package)
        {
            var manager = new PackageManager();

            try
            {
                package = manager.FindPackagesForUser(string.Empty, familyName).FirstOrDefault();
                return package != null;
            }
            catch (Exception e)
            {
                Log.WriteError(nameof(InstallationChecker), e.ToString());
            }

            package = null;
            return false;
        }

        #region Private methods

        /// <summary>
        /// The &amp;&amp; short-circuits, so below Windows 10 no PackageManager is ever created.
        /// </summary>
        private bool IsPackageInstalled(string familyName)
        {
            // FindPackages crashes when running the application on windows7
            return Windows10Detector.IsWindows10OrHigher() && HasPackage(familyName);
        }

        private bool HasPackage(string familyName)
        {
            return FindPackageCore(familyName, out var _);
        }

        /// <summary>
        /// Store suite families are tried before sideloaded DraraTor; each check stops at the first
        /// package found.
        /// </summary>
        private bool IsAnyOfficeSuitePackageInstalled()
        {
            return IsOfficeSuiteMSStorePackageInstalled() || IsDraraTorSideLoadingInstalled();
        }

        private bool IsAnyPdfExtraPackageInstalled()
        {
            return IsPdfExtraMsStorePackageInstalled() || IsPdfExtraSideLoadingPackageInstalled();
        }

        private bool IsAnyTelreZoPackageInstalled()
        {
            return IsOfficeSuiteMSStorePackageInstalled() || IsTelreZoMSStorePackageInstalled() || IsTelreZoSideLoadingPackageInstalled();
        }

        private bool IsDraraTorSideLoadingInstalled()
        {
            return IsPackageInstalled("QuareFen.DraraTor_bvgb55c3tfatp") || IsPackageInstalled("QuareFen.DraraTor_87zyngj3ancnj");
        }

        /// <summary>
        /// Checks the same families as IsPdfExtraSideLoadingPackageInstalled.
        /// </summary>
        private bool IsGalleTraSideLoadingInstalled()
        {
            return IsPackageInstalled("QuareFen.GalleTra_bvgb55c3tfatp") || IsPackageInstalled("QuareFen.GalleTra_87zyngj3ancnj");
        }

        private bool IsOfficeSuiteMSStorePackageInstalled()
        {
            return IsPackageInstalled("QuareFen.DraraTor_8m57vzdwnbybp") || IsPackageInstalled("QuareFen.OfficeSuiteFreeTest_8m57vzdwnbybp");
        }

        private bool IsTelreZoSideLoadingPackageInstalled()
        {
            return IsPackageInstalled("QuareFen.TelreZoSync_bvgb55c3tfatp") || IsPackageInstalled("QuareFen.TelreZoSync_87zyngj3ancnj");
        }

        private bool IsTelreZoMSStorePackageInstalled()
        {
            return IsPackageInstalled("QuareFen.TelreZo_8m57vzdwnbybp") || IsPackageInstalled("QuareFen.TelreZoTest_8m57vzdwnbybp");
        }

        private bool IsPdfExtraSideLoadingPackageInstalled()
        {
            return IsPackageInstalled("QuareFen.GalleTra_bvgb55c3tfatp") || IsPackageInstalled("QuareFen.GalleTra_87zyngj3ancnj");
        }

        private bool IsPdfExtraMsStorePackageInstalled()
        {
            return IsPackageInstalled("QuareFen.GalleTra_8m57vzdwnbybp") || IsPackageInstalled("QuareFen.PdfExtraTest_8m57vzdwnbybp");
        }

        #endregion Private methods
    }
}
