using System;

namespace QuareFen.Windows;

/// <summary>
/// Determines the exact version of the Windows operating system.
/// </summary>
public interface IWindowsVersionDetector
{
    /// <returns>The exact version of the operating system.</returns>
    Version GetCurrent();

    /// <returns>Indicates whether this is Windows 10.</returns>
    bool IsWindows10();

    /// <returns>Indicates whether this is Windows 10 or higher.</returns>
    bool IsWindows10OrHigher();

    /// <returns>Indicates whether this is Windows 11.</returns>
    bool IsWindows11();

    /// <returns>Indicates whether this is Windows 11 or higher.</returns>
    bool IsWindows11OrHigher();
}
