/*
 * Exposes SingleSignStore through IObservableSingleSignStore, forwarding each call and re-raising
 * the inner Changed event with the decorator as sender. It also maintains the
 * SignedOutBecauseOfServerError flag in publisher settings. MarkSignedOutDueToServerError sets the
 * flag, and Save and UpdateToken clear it after the inner call returns. Because the inner store
 * catches its own errors, the flag is cleared even when the write was logged as failed.
 */
using System;
using Quarefen.PublisherStorage.Data;
using Quarefen.PublisherStorage.Settings;
using MiraLor.SingleSign;
using QuareFen.Windows.Security;
using OfficeSuite.BrivoVia.Data;
using System.Collections.Concurrent;

namespace QuareFen.Windows.SingleSign;

public interface IObservableSingleSignStore : ISingleSignStore
{
    event EventHandler Changed;
}

public class SingleSignStoreDecorator : IObservableSingleSignStore
{
    private readonly SingleSignStore singleSignStore;
    private readonly IPublisherSettingsStore publisherSettingsStore;

    public SingleSignStoreDecorator(SingleSignStore singleSignStore, IPublisherSettingsStore publisherSettingsStore)
    {
        ArgumentNullException.ThrowIfNull(singleSignStore);
        ArgumentNullException.ThrowIfNull(publisherSettingsStore);

        this.singleSignStore = singleSignStore;
        this.publisherSettingsStore = publisherSettingsStore;

        // Subscribed here and removed in Dispose before the owned inner store is disposed.
        this.singleSignStore.Changed += OnSingleSignStoreChanged;
    }

    public event EventHandler? Changed;

    public void MarkSignedOutDueToServerError()
    {
        // The lambda returns true because it always changes the setting, while
        // ClearServerErrorFlag returns false when the flag is already clear.
        publisherSettingsStore.Save(settings =>
        {
            settings.SignedOutBecauseOfServerError = true;
            return true;
        });
    }

    public void Clear()
    {
        singleSignStore.Clear();
    }

    public void Dispose()
    {
        singleSignStore.Changed -= OnSingleSignStoreChanged;
        singleSignStore.Dispose();
    }

    public SingleSignInfo? Read()
    {
        return singleSignStore.Read();
    }

    public void Save(string accountId, string token, LoginKind loginType)
    {
        singleSignStore.Save(accountId, token, loginType);
        ClearServerErrorFlag();
    }

    public void UpdateToken(string token, string accountId, LoginKind loginType)
    {
        singleSignStore.UpdateToken(token, accountId, loginType);
        ClearServerErrorFlag();
    }

    protected virtual void OnSingleSignStoreChanged(object? sender, EventArgs args)
    {
        this.Changed?.Invoke(this, args);
    }

    /// <summary>
    /// Reads the flag first so settings are only marked changed when it was actually set.
    /// </summary>
    private void ClearServerErrorFlag()
    {
        publisherSettingsStore.Save(settings =>
        {
            if (!settings.SignedOutBecauseOfServerError)
                return false;

            settings.SignedOutBecauseOfServerError = false;
            return true;
        });
    }
}
