using System;

namespace QuareFen.Packages;
/// <summary>
/// Provides methods to check if WebView2 is installed and retrieve its version.
/// </summary>
public interface IWebView2InstallationDetector
{
    /// <summary>
    /// Determines whether the Microsoft WebView2 Runtime is installed and retrieves its version.
    /// </summary>
    /// <param name="installedVersion">
    /// When this method returns <c>true</c>, contains the version of the WebView2 Runtime.
    /// When it returns <c>false</c>, this parameter is <c>null</c>.
    /// </param>
    /// <returns>
    /// <c>true</c> if WebView2 Runtime is installed and its version is successfully retrieved;  
    /// otherwise, <c>false</c>.
    /// </returns>
    bool IsWebView2Installed(out Version? installedVersion);
}
