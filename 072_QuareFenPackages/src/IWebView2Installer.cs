using System.Threading.Tasks;

namespace QuareFen.Packages;

/// <summary>
/// Provides a method to download and install the WebView2 Runtime.
/// </summary>
public interface IWebView2Installer
{
    /// <summary>
    /// Downloads and installs the Microsoft WebView2 Runtime silently and machine-wide.
    /// </summary>
    /// <remarks>
    /// A temporary file is created during the installation process,
    /// and the method deletes it after completion.
    /// </remarks>
    public Task InstallWebView2();
}
