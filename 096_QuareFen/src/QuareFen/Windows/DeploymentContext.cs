/*
 * Works out, once per process, whether the app runs unpackaged (Desktop), from the Microsoft
 * Store, or sideloaded. A fast native check for package identity comes first. Only a packaged
 * process then reads its publisher id through the WinRT package API. An id in the store list means
 * MicrosoftStore, and any other id means SideLoading. The result sits in a thread-safe Lazy, and
 * Warm can fill it ahead of time.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using QuareFen.Platform;
using Windows.Foundation.Metadata;

namespace QuareFen.Windows
{
    public class DeploymentContext : IDeploymentContext
    {
        /// <summary>
        /// Return code of GetCurrentPackageFullName when the process has no package identity.
        /// </summary>
        const long APPMODEL_ERROR_NO_PACKAGE = 15700L;
        static readonly string[] QuareFenPublisherIds_MicrosoftStore = ["8m57vzdwnbybp"];
        static readonly string[] QuareFenPublisherIds_SideLoading = ["bvgb55c3tfatp", "87zyngj3ancnj"];

        // The deployment type does not change while the process runs, so it is computed once and cached.
        static readonly Lazy<DeploymentType> deploymentTypeLazy =
            new Lazy<DeploymentType>(GetDeploymentType, LazyThreadSafetyMode.ExecutionAndPublication);

        // Computes the deployment type on a ThreadPool thread so that later reads find it cached.
        public static void Warm() => ThreadPool.QueueUserWorkItem(static _ => _ = deploymentTypeLazy.Value);

        public DeploymentType DeploymentType => deploymentTypeLazy.Value;

        static DeploymentType GetDeploymentType()
        {
            var appDistributionMethod = DeploymentType.Desktop;
            if (HasPackageIdentity())
            {
                appDistributionMethod = GetPackageDeploymentType(appDistributionMethod);
            }

            return appDistributionMethod;
        }

        private static DeploymentType GetPackageDeploymentType(DeploymentType appDistributionMethod)
        {
            // If the WinRT Package type is absent, the value passed in, Desktop, is kept even
            // though a package identity was found.
            bool windowsRuntimeAvailable = ApiInformation.IsTypePresent("Windows.ApplicationModel.Package");

            if (windowsRuntimeAvailable)
            {
                var publisherId = MSPackage.Current.Id.PublisherId;

                appDistributionMethod = QuareFenPublisherIds_MicrosoftStore.Contains(publisherId)  ?
                    DeploymentType.MicrosoftStore : DeploymentType.SideLoading;
            }

            return appDistributionMethod;
        }

        // This is much faster than using the WinRT api
        private static bool HasPackageIdentity()
        {
            if(IsWindows7OrLower)
            {
                return false;
            }

            int length = 0;
            StringBuilder sb = new StringBuilder(0);

            try
            {
                // The first call uses an empty buffer and serves to put the needed size into
                // length. Only the return value of the second call, made with a buffer of that
                // size, decides the result.
                GetCurrentPackageFullName(ref length, sb);

                sb = new StringBuilder(length);

                var retVal = GetCurrentPackageFullName(ref length, sb);

                return !(retVal == APPMODEL_ERROR_NO_PACKAGE);
            }
            catch (EntryPointNotFoundException)
            {
                // A system without package identities (as Windows 7 above) runs no packaged process.
                return false;
            }
        }

        private static bool IsWindows7OrLower
        {
            get
            {
                int versionMajor = Environment.OSVersion.Version.Major;
                int versionMinor = Environment.OSVersion.Version.Minor;
                // Major 6 and minor 1 give 6.1, so Windows 7 (6.1) and older count here, while
                // Windows 8 (6.2) and Windows 10 (10.0) do not.
                double version = versionMajor + (double)versionMinor / 10;
                return version <= 6.1;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);
    }
}
