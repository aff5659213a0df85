using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.WebServices;
using QuareFen.Logging;

namespace MiraLor.PostLoadActions;

/// <summary>
/// Startup action of the desktop and sideloaded editions: the next tip of the day, once the delay since the last
/// one has passed, for a user who is not premium; with a trial available the tip names its length. Returns true
/// only when the dialog was shown.
/// </summary>
public class WpfTipOfTheDayAction : IAction
{
    private readonly IInApps inAppsProvider;
    private readonly ICheckoutService checkoutService;
    private readonly ApplicationMode appMode;
    private readonly ITrialAvailability trialAvailability;
    private readonly IDialogsService dialogsService;
    private readonly TipOfTheDayDialogSettings tipOfTheDayDialogSettings;

    public WpfTipOfTheDayAction(IInApps inAppsProvider, ICheckoutService checkoutService, ApplicationMode appMode,
        ITrialAvailability trialAvailability, IDialogsService dialogsService, TipOfTheDayDialogSettings tipOfTheDayDialogSettings)
    {
        this.inAppsProvider = inAppsProvider;
        this.checkoutService = checkoutService;
        this.appMode = appMode;
        this.trialAvailability = trialAvailability;
        this.dialogsService = dialogsService;
        this.tipOfTheDayDialogSettings = tipOfTheDayDialogSettings;
    }

    public async Task<bool> ExcecuteAsync(CancellationToken token)
    {
        if (appMode.IsPremium)
        {
            return false;
        }

        if (!tipOfTheDayDialogSettings.TryClaimNextTip(DateTime.UtcNow, AppConfiguration.TipOfTheDayDialogDelayInMinutes, out int tipId) ||
            !EldaNix.Current.TipsOfTheDay.TryGetTipOfTheDay(tipId, out TipOfTheDayViewModel tip))
        {
            return false;
        }

        ShowTipOfTheDayDialog(tip, await GetTrialPeriod());
        return true;
    }

    /// <summary>
    /// Shows the tip with the trial's length (0 without a trial); an edition may show some tips its own way.
    /// </summary>
    protected virtual void ShowTipOfTheDayDialog(TipOfTheDayViewModel tipOfTheDay, int trialPeriod)
    {
        dialogsService.ShowWpfTipOfTheDayDialog(new TipOfTheDayDialogParameters(tipOfTheDay, trialPeriod));
    }

    /// <summary>
    /// 0 when no trial is available or the pricing service does not answer.
    /// </summary>
    private async Task<int> GetTrialPeriod()
    {
        if (!trialAvailability.IsTrialAvailable)
        {
            return 0;
        }

        try
        {
            return await new TrialDurationGetter(checkoutService).GetTrialPeriodForSubscription(inAppsProvider.InApps());
        }
        catch (Exception ex)
        {
            Log.WriteError(nameof(WpfTipOfTheDayAction), $"Failed to read the trial period with ex: {ex}");
            return 0;
        }
    }
}
