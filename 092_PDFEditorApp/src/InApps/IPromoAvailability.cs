using System;
using PDFEditor.Apps.Common.Utils;
using WinbackState = MiraLor.Controls.Dialogs.WinBack.WinbackState;

namespace PDFEditorApp.InApps
{
    /// <summary>
    /// Which promos the user may be offered now: the win-back banderol and dialog, and the long-term free user promo.
    /// </summary>
    public interface IPromoAvailability
    {
        bool WinBackBanderolAvailable { get; }

        bool WinBackDialogAvailable { get; }

        DateTime WinBackExpirationDateTime { get; }

        WinbackState WinbackState { get; }

        LongTermFreeUserPromoState LongTermFreeUserPromoState { get; }

        event EventHandler<WinbackState> WinBackStateChanged;

        event EventHandler<LongTermFreeUserPromoState> LongTermFreeUserPromoStateChanged;
    }
}
