/*
 * Checks whether an externally distributed package is installed by dispatching on its package id
 * to a dedicated detector.
 */
using System;

namespace QuareFen.Windows.Packages
{
    public class ExternalPackageInstallationDetector : IExternalPackageInstallationDetector
    {
        private readonly IWebView2InstallationDetector webView2InstallationDetector;

        public ExternalPackageInstallationDetector(IWebView2InstallationDetector webView2InstallationDetector)
        {
            this.webView2InstallationDetector = webView2InstallationDetector;
        }

        #region IExternalPackageInstallationDetector
        public bool IsPackageInstalled(string packageId, out Version installedVersion)
        {
            // Only the WebView2 id is handled. Any other id, including null, throws
            // NotSupportedException instead of reporting the package as not installed.
            return packageId switch
            {
                "Microsoft.WebView2" => webView2InstallationDetector.IsWebView2Installed(out installedVersion),
                _ => throw new NotSupportedException($"External Package with id {packageId} is not yet supported!"),
            };
        }
        #endregion
    }
}
