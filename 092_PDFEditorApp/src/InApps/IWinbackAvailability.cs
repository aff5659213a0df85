/*
 * Exposes a winback offer's expiry, banderol and dialog availability, and state; inherits
 * IChangeable.
 */
using System;
using MiraLor.TagManager.Providers;

namespace PDFEditorApp.InApps
{
    public interface IWinbackAvailability : IChangeable
    {
        DateTime ExpirationDateTime { get; }

        bool BanderolAvailable { get; }

        bool DialogAvailable { get; }

        WinbackState State { get; }
    }
}
