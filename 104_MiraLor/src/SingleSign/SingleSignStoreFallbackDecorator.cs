/*
 * Acts as an ISingleSignStore that holds nothing: Read always returns null, every write and clear
 * does nothing, and Changed is never raised. When SingleSign reads null, it signs out any
 * logged-in user.
 */
using System;
using MiraLor.SingleSign;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.SingleSign;

/// <summary>
/// Fallback decorator for <see cref="SingleSignStore" /> instances.
/// </summary>
internal class SingleSignStoreFallbackDecorator : ISingleSignStore
{
    public event EventHandler? Changed;

    public void Clear(Exception reason) { }
    public void Clear() { }
    public void MarkSignedOutDueToServerError() { }
    public SingleSignInfo? Read() { return null; }
    public void Save(string accountId, string token, LoginKind loginType) { }
    public void UpdateToken(string token, string accountId, LoginKind loginType) { }
}
