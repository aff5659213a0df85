/*
 * Backs the dialog shown during an automatic trial: it exposes two commands, a fixed list of three
 * feature strings, and a title and discount badge that are filled in when the dialog opens.
 * OnDialogOpened formats the title from the trial length in the parameters and starts InitDiscount
 * without awaiting it, so the badge properties update after the pricing lookup finishes. Choosing
 * lifetime access closes the dialog first and then starts the premium offer flow in the
 * background, while continuing with the trial only requests close.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using MiraLor.AppMode;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.PubSubEvents;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.OneOffUpsell;

public class AutoTrialActiveDialogViewModel : DialogAware
{
    private readonly IPricingInfoService pricingInfoService;
    private readonly IOneOffUpsellConfigProvider oneOffUpsellConfigProvider;
    private readonly IUpgrader upgrader;
    private readonly ILogger logger;

    private string title;
    private bool hasDiscount;
    private string discountBadge;

    public AutoTrialActiveDialogViewModel
    (
        IPricingInfoService pricingInfoService,
        IOneOffUpsellConfigProvider oneOffUpsellConfigProvider,
        IUpgrader upgrader,
        ILogger logger)
    {
        this.pricingInfoService = pricingInfoService;
        this.oneOffUpsellConfigProvider = oneOffUpsellConfigProvider;
        this.upgrader = upgrader;
        this.logger = logger;

        GetLifetimeAccessCommand = new DelegateCommand(GetLifetimeAccess);
        // Continuing with the trial does nothing beyond requesting close.
        ContinueWithTrialCommand = new DelegateCommand(() => RaiseRequestClose());

        // Built once here, so the feature list never changes for the life of the view model.
        Features = new[]
        {
            SharedStrings.AutoTrialActiveDialogFeatureDocuments,
            SharedStrings.AutoTrialActiveDialogFeatureFormats,
            SharedStrings.AutoTrialActiveDialogFeatureSync
        };
    }

    public ICommand GetLifetimeAccessCommand { get; }

    public ICommand ContinueWithTrialCommand { get; }

    public IReadOnlyList<string> Features { get; }

    public string Title
    {
        get => title;
        private set => SetProperty(ref title, value);
    }

    public bool HasDiscount
    {
        get => hasDiscount;
        private set => SetProperty(ref hasDiscount, value);
    }

    public string DiscountBadge
    {
        get => discountBadge;
        private set => SetProperty(ref discountBadge, value);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        base.OnDialogOpened(parameters);

        // Any other parameter type leaves Title null and skips the discount load entirely.
        if (parameters is AutoTrialActiveDialogParameters p)
        {
            Title = string.Format(SharedStrings.AutoTrialActiveDialogTitle, p.TrialDays);

            // Not awaited: the method returns at once, and HasDiscount keeps its current value
            // until the lookup completes. Failures are caught inside InitDiscount.
            InitDiscount().Forget(logger);
        }
    }

    private async Task InitDiscount()
    {
        try
        {
            var config = oneOffUpsellConfigProvider.GetOneOffUpsellConfiguration();
            var productCode = config.OneOffInApp;

            // Asks for this one product code only, and the next line indexes the result by that
            // same code.
            var plansInfo = await pricingInfoService.GetPlansInfo(new[] { productCode }, null, false);
            var plan = plansInfo.Plans[productCode];

            // The badge is formatted even when Discount is empty, so it can hold text when there
            // is no real discount; HasDiscount is what tells the two cases apart.
            DiscountBadge = string.Format(SharedStrings.AutoTrialActiveDialogDiscountBadge, plan.Price.Discount);
            // True only when a discount type and a non-empty discount value are both present. For
            // example, a set type with Discount "30" gives true, while a null type or Discount ""
            // gives false. It is assigned last, so a failure on an earlier line leaves it at its
            // prior value.
            HasDiscount = plan.Price.DiscountType != null && !string.IsNullOrEmpty(plan.Price.Discount);
        }
        catch (Exception e)
        {
            // Any failure in the config read, the pricing call or the plan lookup is logged and
            // swallowed, and the dialog stays usable without a badge.
            logger.LogError("Failed to load the one-off discount in AutoTrialActiveDialogViewModel", e);
        }
    }

    private void GetLifetimeAccess()
    {
        // The close request comes first, and the offers flow that follows runs without being
        // awaited.
        RaiseRequestClose();

        var analyticsAction = new GA4UserFlowData("auto trial active dialog", TriggeredBySource.AutoTrial);
        upgrader.ShowPremiumOffers(false, "auto trial active dialog", analyticsAction)
            .Forget(logger);
    }
}
