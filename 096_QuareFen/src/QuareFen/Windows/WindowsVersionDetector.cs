/*
 * Exposes the static WindowsVersion checks through the IWindowsVersionDetector interface, each
 * member delegating directly with no state of its own.
 */
namespace QuareFen.Windows;

public class WindowsVersionDetector : IWindowsVersionDetector
{
    public Version GetCurrent() => WindowsVersion.Current;
    public bool IsWindows10() => WindowsVersion.IsWindows10;
    public bool IsWindows10OrHigher() => WindowsVersion.IsWindows10OrHigher();
    public bool IsWindows11() => WindowsVersion.IsWindows11;
    public bool IsWindows11OrHigher() => WindowsVersion.IsWindows11orHigher();
}
