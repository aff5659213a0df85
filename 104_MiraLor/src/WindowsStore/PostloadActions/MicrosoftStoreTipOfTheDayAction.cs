/*
 * Shows a tip-of-the-day dialog after startup for non-premium users, paired with the store product
 * for the chosen in-app. ExcecuteAsync returns true only when the dialog was shown and false on
 * every early exit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.DialogServices;
using MiraLor.PostLoadActions;
using MiraLor.WindowsStore.TipsOfTheDay;
using WinRT;

using Windows.Services.Store;

namespace MiraLor.WindowsStore.PostloadActions;


public class MicrosoftStoreTipOfTheDayAction : IAction
{
    private readonly IMicrosoftStore store;
    private readonly string inApp;
    private readonly IDialogsService dialogsService;
    private readonly bool isPremium;
    private readonly ILogger logger;
    private readonly TipOfTheDayDialogSettings tipOfTheDayDialogSettings;



    public MicrosoftStoreTipOfTheDayAction(IMicrosoftStore store, string? inApp, IDialogsService dialogsService,
        bool isPremium, ILogger logger, TipOfTheDayDialogSettings tipOfTheDayDialogSettings)
    {
        this.store = store;
        this.inApp = inApp;
        this.dialogsService = dialogsService;
        this.isPremium = isPremium;
        this.logger = logger;
        this.tipOfTheDayDialogSettings = tipOfTheDayDialogSettings;
    }



    public async Task<bool> ExcecuteAsync(CancellationToken token)
    {
        if (isPremium)
        {
            return false;
        }

        DateTime now = DateTime.UtcNow;

        // now is taken once before the await, so this check and the claim below use the same time
        // and the same configured delay.
        if (!tipOfTheDayDialogSettings.TryGetNextTip(now, AppConfiguration.TipOfTheDayDialogDelayInMinutes,
            out int currentTipId) || !EldaNix.Current.TipsOfTheDay.TryGetTipOfTheDay(currentTipId, out TipOfTheDayViewModel? tip))
        {
            return false;
        }

        // The constructor declares inApp as nullable. A null product, from any cause, is logged as
        // a warning and skips the dialog.
        StoreProduct? product = await store.GetSellableProductAsync(inApp);

        if (product is null)
        {
            logger.LogWarn("Store product not found.");
            return false;
        }

        // The tip is looked up again by the id that TryClaimNextTip returns, and this second tip
        // is the one the dialog shows.
        if (!tipOfTheDayDialogSettings.TryClaimNextTip(now, AppConfiguration.TipOfTheDayDialogDelayInMinutes, out int claimedTipId) ||
            !EldaNix.Current.TipsOfTheDay.TryGetTipOfTheDay(claimedTipId, out tip))
        {
            return false;
        }

        // The trial flag comes from the fetched product itself.
        var parameters = new MicrosoftStoreTipOfTheDayDlgParameters(product, tip, product.IsTrial());
        dialogsService.ShowUwpTipOfTheDayDialog(parameters);

        return true;
    }
}
