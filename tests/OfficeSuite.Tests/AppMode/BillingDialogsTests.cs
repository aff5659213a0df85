using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.StandaloneTrial;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey;
using MiraLor.Controls.Dialogs.OneOffUpsell;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.TagManager.AutoTrial;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using Xunit;

namespace OfficeSuite.Tests.AppMode
{
    /// <summary>
    /// The billing dialogs' view models on the pricing service's answer and the key activator's result.
    /// </summary>
    public class BillingDialogsTests
    {
        private const string Lifetime = "lifetime.inapp";
        private const string StorageAddOn = "storage.inapp";

        [Fact]
        public void TheLifetimeOfferPricesTheAddOnWithItAndBuysWhatIsSelectedAtFullPriceAfterATrial()
        {
            var pricing = new Pricing(
                (Lifetime, Plan("oneoff", 69.99m, "€69,99", 99.99m, "€99,99", "30%", 0)),
                (StorageAddOn, Plan("yearly", 9.99m, "€9,99", 9.99m, "€9,99", null, 50L << 30)));
            var upgrader = new RecordingUpgrader();
            var offer = new OneOffLifetimeDialogViewModel(upgrader, pricing, new FullPriceNow(), new UpsellConfig(),
                null, new MSGA4AnalyticsImpl(null, null, false), new RecordingLogger(), null);

            offer.OnDialogOpened(new OneOffLifetimeDialogParameters("file menu", new GA4UserFlowData("file menu", TriggeredBySource.file_menu)));

            Assert.True(pricing.IgnoredGlobalDiscounts);
            Assert.True(offer.HasDiscount && offer.HasAddOn && offer.IsAddOnSelected);
            Assert.Equal("€79,98", offer.Price);
            Assert.Equal("€109,98", offer.FullPrice);
            Assert.Equal(string.Format(SharedStrings.OneOffLifetimeDialogTodayThenYearly, "€9,99"), offer.PriceCaption);

            offer.IsAddOnSelected = false;
            Assert.Equal("€69,99", offer.Price);
            Assert.Equal(SharedStrings.OneOffLifetimeDialogOneOffPurchase, offer.PriceCaption);

            offer.IsAddOnSelected = true;
            offer.BuyNowCommand.Execute(null);

            Assert.Equal(Lifetime, upgrader.InApp);
            Assert.Equal("oneoff", upgrader.Cart.BillingPeriod);
            Assert.Equal(new[] { StorageAddOn }, upgrader.Cart.AddOns);
            Assert.Equal(new[] { StorageAddOn }, upgrader.Cart.SelectedAddOns);
            Assert.True(upgrader.Cart.IgnoresGlobalDiscounts);
        }

        [Fact]
        public void KeyActivationShowsTheActivatorsErrorOrMovesToTheFinishOrOneOffStep()
        {
            var wizard = new RecordingWizard();
            var activator = new QueuedActivator();
            var step = new ActivateWithKeyViewModel(wizard, null, "file menu", new RecordingLogger(), new MSGA4AnalyticsImpl(null, null, false),
                null, null, activator);
            step.ActivationKey = "KEY-1";

            activator.Next = ActivationResult.Failure(SharedStrings.SubscriptionKeyNotFoundError, "featureNotFound");
            step.ActivateCommand.Execute(null);
            Assert.Equal(SharedStrings.SubscriptionKeyNotFoundError, step.Error);
            Assert.Null(wizard.StepId);
            Assert.Equal("KEY-1", activator.Key);

            var features = new Dictionary<string, string> { ["OSP-A"] = "yes" };
            activator.Next = ActivationResult.Success(new AssociationWithKeyArguments("Premium", 1024, features));
            step.ActivateCommand.Execute(null);
            Assert.Equal("GoPremiumFinish", wizard.StepId);
            var finish = Assert.IsType<AssociationWithKeyArguments>(wizard.Arguments);
            Assert.Equal("Premium", finish.PricingPlanName);
            Assert.Equal("yes", finish.Features["OSP-A"]);
            Assert.Null(step.Error);
            Assert.False(step.IsBusy);

            activator.Next = ActivationResult.OneOffRedirect("2021");
            step.ActivateCommand.Execute(null);
            Assert.Equal("InvalidOneOff", wizard.StepId);
            Assert.Equal("2021", Assert.IsType<InvalidOneOffArguments>(wizard.Arguments).PreviousOneOffEdition);
        }

        private static Plan Plan(string billingPeriod, decimal sell, string sellFormatted, decimal full, string fullFormatted, string discount, long storage) =>
            new Plan
            {
                BillingPeriod = billingPeriod,
                Price = new Price
                {
                    Sell = sell, SellPriceFormated = sellFormatted, Full = full, FullPrice = fullFormatted,
                    Discount = discount, DiscountType = discount == null ? null : "percent",
                },
                AdditionalInfo = new AdditionalInfo { Name = billingPeriod, PurchaseProduct = billingPeriod + ".product", StorageInBytes = storage },
            };

        private sealed class Pricing : IPricingInfoService
        {
            private readonly Dictionary<string, Plan> plans = new Dictionary<string, Plan>();

            public Pricing(params (string InApp, Plan Plan)[] plans)
            {
                foreach (var (inApp, plan) in plans)
                    this.plans[inApp] = plan;
            }

            public bool IgnoredGlobalDiscounts { get; private set; }

            public Task<PlansInfo> GetPlansInfo(IEnumerable<string> inApps, string discountCode = null, bool ignoresGlobalDiscounts = false)
            {
                IgnoredGlobalDiscounts = ignoresGlobalDiscounts;
                var answer = new Dictionary<string, Plan>();
                foreach (string inApp in inApps)
                    if (plans.TryGetValue(inApp, out Plan plan))
                        answer[inApp] = plan;
                return Task.FromResult(new PlansInfo { Plans = answer, Currency = new Currency { Code = "EUR" } });
            }

            public Task<Plan> GetPlanInfo(string inApp, string discountCode = null) => Task.FromResult(plans[inApp]);
        }

        private sealed class FullPriceNow : IOneOffFullPricePeriod
        {
            public bool IsNowFor(string inApp) => inApp == Lifetime;
        }

        private sealed class UpsellConfig : IOneOffUpsellConfigProvider
        {
            public OneOffUpsellConfiguration GetOneOffUpsellConfiguration() =>
                new OneOffUpsellConfiguration(true, "trial.inapp", Lifetime, StorageAddOn);
        }

        private sealed class RecordingUpgrader : IUpgrader
        {
            public string InApp { get; private set; }

            public CartRedirectParams Cart { get; private set; }

            public ICommand GoPremiumCommand => null;

            public Task Upgrade(string clickedBy, string inApp, string discountCode, GA4UserFlowData userFlowData, CartRedirectParams cartRedirectParams)
            {
                InApp = inApp;
                Cart = cartRedirectParams;
                return Task.CompletedTask;
            }

            public Task Extend(string clickedBy, GA4UserFlowData userFlowData) => Task.CompletedTask;

            public Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData) => Task.CompletedTask;

            public Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData) => Task.CompletedTask;
        }

        private sealed class QueuedActivator : IKeyActivator
        {
            public ActivationResult Next { get; set; }

            public string Key { get; private set; }

            public Task<ActivationResult> ActivateWithKeyAsync(string activationKey, string triggeredBy, CancellationToken cancellationToken = default)
            {
                Key = activationKey;
                return Task.FromResult(Next);
            }
        }

        private sealed class RecordingWizard : IStepTransition
        {
            public string StepId { get; private set; }

            public ITransitionArguments Arguments { get; private set; }

            public void GoToState(string stepId, ITransitionArguments transitionArguments = null)
            {
                StepId = stepId;
                Arguments = transitionArguments;
            }

            public void Finish() { }

            public void Finish(IDialogResult dialogResult) { }

            public void SetResult(IDialogResult dialogResult) { }
        }
    }
}
