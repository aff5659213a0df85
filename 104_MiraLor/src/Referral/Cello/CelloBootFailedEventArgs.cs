/*
 * Event data that carries the error text passed to CelloReferralHost.OnBootFailed.
 */
using System;

namespace MiraLor.Referral.Cello;

public class CelloBootFailedEventArgs : EventArgs
{
    public CelloBootFailedEventArgs(string error)
    {
        Error = error;
    }

    public string Error { get; }
}
