using System;
using System.Runtime.InteropServices;

namespace MiraLor.Referral.Cello;

/// <summary>
/// COM object exposed to the Cello web page. The page calls back into this
/// object after booting the Cello widget.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public class CelloReferralHost
{
    public event EventHandler<EventArgs>? CloseRequested;
    public event EventHandler<EventArgs>? BootSucceeded;
    public event EventHandler<CelloBootFailedEventArgs>? BootFailed;

    /// <summary>
    /// Called from the widget's close callback; the page cannot close the hosting popup on its own.
    /// </summary>
    public void Close()
    {
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    public void OnBootSucceeded()
    {
        BootSucceeded?.Invoke(this, EventArgs.Empty);
    }

    public void OnBootFailed(string error)
    {
        // A null error from the page becomes an empty string, so handlers can rely on a non-null
        // Error.
        BootFailed?.Invoke(this, new CelloBootFailedEventArgs(error ?? string.Empty));
    }
}
