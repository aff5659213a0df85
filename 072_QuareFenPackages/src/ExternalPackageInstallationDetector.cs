/*
 * Answers whether an external package is installed by handing the WebView2 id to the injected
 * WebView2 detector and passing its out version straight back.
 */
using System;

namespace QuareFen.Packages
{
    public class ExternalPackageInstallationDetector : IExternalPackageInstallationDetector
    {
        private readonly IWebView2InstallationDetector webView2InstallationDetector;

        public ExternalPackageInstallationDetector(IWebView2InstallationDetector webView2InstallationDetector)
        {
            this.webView2InstallationDetector = webView2InstallationDetector;
        }

        public bool IsPackageInstalled(string packageId, out Version? installedVersion)
        {
            if (packageId == ExternalPackageNames.WebView2)
            {
                return webView2InstallationDetector.IsWebView2Installed(out installedVersion);
            }

            // Any other id, including null, throws NotSupportedException instead of returning
            // false.
            throw new NotSupportedException($"External Package with id {packageId} is not yet supported!");
        }
    }
}
