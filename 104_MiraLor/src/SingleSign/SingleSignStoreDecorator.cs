/*
 * Passes store operations to a wrapped SingleSignStore and mirrors a "signed out because of server
 * error" flag in publisher settings so that other processes can see it.
 * MarkSignedOutDueToServerError sets the flag, and every Save or UpdateToken clears it after the
 * wrapped store is written. The wrapped store's Changed event is raised again with the decorator
 * as sender.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MiraLor.SingleSign;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;
using Quarefen.PublisherStorage.Settings;

namespace MiraLor.SingleSign;

/// <summary>
/// Wraps a <see cref="SingleSignStore">SingleSignStore</see> instance and replicates sign out reasons in Publisher settings to synchronize between processes.
/// </summary>
public class SingleSignStoreDecorator : ISingleSignStore
{
    private readonly SingleSignStore singleSignStore;
    private readonly IPublisherSettingsStore publisherSettingsStore;

    public event EventHandler? Changed;

    public SingleSignStoreDecorator(SingleSignStore singleSignStore, IPublisherSettingsStore publisherSettingsStore)
    {
        Guard.ThrowExceptionIfNull(singleSignStore, nameof(singleSignStore));
        Guard.ThrowExceptionIfNull(publisherSettingsStore, nameof(publisherSettingsStore));

        this.singleSignStore = singleSignStore;
        this.publisherSettingsStore = publisherSettingsStore;

        // The subscription lasts for the decorator's lifetime, so every change in the wrapped
        // store reaches this decorator's subscribers.
        this.singleSignStore.Changed += OnSingleSignStoreChanged;
    }

    public void MarkSignedOutDueToServerError()
    {
        // The callback returns whether it changed the settings; here it always sets the flag and
        // returns true.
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

    public SingleSignInfo? Read()
    {
        var singleSignInfo = singleSignStore.Read();

        return singleSignInfo;
    }

    public void Save(string accountId, string token, LoginKind loginType)
    {
        singleSignStore.Save(accountId, token, loginType);

        // A newly stored token means the user is no longer signed out because of a server error.
        ClearServerErrorFlag();
    }

    public void UpdateToken(string token, string accountId, LoginKind loginType)
    {
        singleSignStore.UpdateToken(token, accountId, loginType);

        ClearServerErrorFlag();
    }

    protected virtual void OnSingleSignStoreChanged(object? sender, EventArgs args)
    {
        Changed?.Invoke(this, args);
    }

    private void ClearServerErrorFlag()
    {
        publisherSettingsStore.Save(settings =>
        {
            // Returns false when the flag is already clear, so no change is reported.
            if (settings.SignedOutBecauseOfServerError)
            {
                settings.SignedOutBecauseOfServerError = false;

                return true;
            }

            return false;
        });
    }
}
