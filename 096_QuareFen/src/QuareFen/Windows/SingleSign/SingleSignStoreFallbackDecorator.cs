/*
 * Used when no single-sign file path exists. Every write and clear is ignored, Read always returns
 * null, and Changed is declared but never raised.
 */
using System;
using OfficeSuite.BrivoVia.Data;

namespace QuareFen.Windows.SingleSign;

public class SingleSignStoreFallbackDecorator : IObservableSingleSignStore
{
    public event EventHandler? Changed;

    public void Clear()
    {
    }

    public void Dispose()
    {
    }

    public void MarkSignedOutDueToServerError()
    {
    }

    public SingleSignInfo? Read()
    {
        return null;
    }

    public void Save(string accountId, string token, LoginKind loginType)
    {
    }

    public void UpdateToken(string token, string accountId, LoginKind loginType)
    {
    }
}
