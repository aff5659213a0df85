/*
 * Declares the Windows shell interface that activates packaged apps by AppUserModelID, for a
 * launch, a file or a protocol.
 */
using System.Runtime.InteropServices;

namespace QuareFen.Windows;

/// <summary>
/// Bit flags that can be combined with |; None asks for default activation.
/// </summary>
internal enum ActivateOptions
{
    None = 0,
    DesignMode = 1 << 0,
    NoErrorUI = 1 << 1,
    NoSplashScreen = 1 << 2
}

[ComImport, Guid(@"2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IApplicationActivationManager
{
    /// <summary>
    /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it, and
    /// processId is valid only on success.
    /// </summary>
    [PreserveSig]
    int ActivateApplication([In] string appUserModelId, [In] string? arguments, [In] ActivateOptions options, out uint processId);

    [PreserveSig]
    int ActivateForFile([In] string appUserModelId, [In] nint pShellItemArray, [In] string verb, out uint processId);

    [PreserveSig]
    int ActivateForProtocol([In] string appUserModelId, [In] nint pShellItemArray, out uint processId);
}
