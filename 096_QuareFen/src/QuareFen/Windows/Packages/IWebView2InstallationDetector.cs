/*
 * Checks whether WebView2 is installed and returns its version through the out parameter.
 */
using System;

namespace QuareFen.Windows.Packages
{
    public interface IWebView2InstallationDetector
    {
        bool IsWebView2Installed(out Version installedVersion);
    }
}
