/*
 * Shows a premium-upgrade dialog that offers paid plans next to a free plan. OnDialogOpened reads
 * the dialog parameters, fetches prices for each configured in-app product one at a time, and then
 * builds the plan view models concurrently. It adds the plans in config order, fetches an optional
 * fallback plan, and selects a plan. Later commands depend on the state that OnDialogOpened
 * stores: configs, flow data, the clicked-by source and the fallback plan. Closing the dialog
 * explicitly, or the upgrader calling back, can open a fallback offer. Any failure while loading
 * closes the dialog with a catch-flagged result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Partners;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.TagManager.OneStep;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.OneStep
{
	public class OneStepDialogViewModel : DialogAware
	{
		private const string ScreenName = "one-step dialog";

		private readonly ICheckoutService checkoutService;

		private readonly IBrivoViaService brivoViaService;

		private readonly IUpgrader upgrader;

		private readonly IGA4Analytics ga4Analytics;

		private readonly ITrialAvailability trialAvailability;

		private readonly ITrialConsumptionService trialConsumptionService;

		private readonly PartnerDiscount partnerDiscount;

		private GA4UserFlowData userFlowData;

		private string clickedBy;

		private bool plansLoaded;

		private InAppConfig fallbackInAppConfig;

		/// <summary>
		/// Set in the constructor and later used to report how long the dialog was open before the
		/// upgrade click.
		/// </summary>
		private DateTime timeOfCreationUtc;

		private Plan fallback;

		private IEnumerable<InAppConfig> inAppsConfigs;

		private bool isBusy;

		public IEnumerable<FeatureViewModel> Features { get; private set; }

		public FreePlanViewModel FreePlan { get; private set; }

		public ObservableCollection<PaidPlanViewModel> PaidPlans { get; private set; }

		public ICommand UpgradeCommand { get; }

		public ICommand ExplicitCloseCommand { get; }

		public ICommand SignInCommand { get; private set; }

		public ICommand SelectPlanCommand { get; private set; }

		public bool SignInToEdit { get; private set; }

		public bool IsLogged { get; private set; }

		public Uri LoadingAnimationUri { get; set; }

		/// <summary>
		/// Computed on every read from the IsSelected flags, so code that changes selection must
		/// raise SelectedPlan itself.
		/// </summary>
		public PaidPlanViewModel SelectedPlan => PaidPlans.FirstOrDefault((PaidPlanViewModel plan) => plan.IsSelected);

		public bool PlansLoaded
		{
			get
			{
				return plansLoaded;
			}
			private set
			{
				SetProperty(ref plansLoaded, value, "PlansLoaded");
			}
		}

		public bool IsBusy
		{
			get
			{
				return isBusy;
			}
			private set
			{
				SetProperty(ref isBusy, value, "IsBusy");
			}
		}

		public OneStepDialogViewModel(ICheckoutService checkoutService, IBrivoViaService brivoViaService, IUpgrader upgrader, IGA4Analytics ga4Analytics, ITrialAvailability trialAvailability, ITrialConsumptionService trialConsumptionService, PartnerDiscount partnerDiscount)
		{
			this.checkoutService = checkoutService;
			this.brivoViaService = brivoViaService;
			this.upgrader = upgrader;
			this.ga4Analytics = ga4Analytics;
			this.trialAvailability = trialAvailability;
			this.trialConsumptionService = trialConsumptionService;
			this.partnerDiscount = partnerDiscount;
			timeOfCreationUtc = DateTime.UtcNow;
			// ObservesProperty re-queries the can-execute check when IsBusy or SelectedPlan is
			// raised, so Upgrade stays disabled until a plan is selected.
			UpgradeCommand = new DelegateCommand(Upgrade, () => !IsBusy && SelectedPlan != null).ObservesProperty(() => IsBusy).ObservesProperty(() => SelectedPlan);
			SignInCommand = new DelegateCommand(SignIn);
			ExplicitCloseCommand = new DelegateCommand(ExplicitClose);
			SelectPlanCommand = new DelegateCommand<EventToCommandArgs>(SelectPlan);
			LoadingAnimationUri = DpiAwareImageTools.GetImageSourceUri("LoadingLogoAnimation", "gif");
			IsLogged = brivoViaService.User.IsLogged;
		}

		public override async void OnDialogOpened(IDialogParameters parameters)
		{
			// Parameters of any other type leave the dialog empty, with PlansLoaded false.
			OneStepDialogParameters osParams = parameters as OneStepDialogParameters;
			if (osParams != null)
			{
				clickedBy = osParams.ClickedBy;
				userFlowData = osParams.UserFlowData;
				fallbackInAppConfig = osParams.Config.FallbackInAppConfig;
				SignInToEdit = osParams.SignInToEdit;
				ga4Analytics.TrackPremiumShownStep1(userFlowData, "one-step dialog", trialAvailability.IsTrialAvailable);
				OneStepFeaturesProvider oneStepFeaturesProvider = new OneStepFeaturesProvider();
				Features = oneStepFeaturesProvider.GetWpfOneStepFeatures(osParams.IsViewMode);
				FreePlan = new FreePlanViewModel("Free", new List<FeatureSupport>
				{
					new OsFeature(),
					new ImageFeature(output: true),
					new InfoFeature("5 GB"),
					new SeparatorFeature(),
					new ImageFeature(),
					new ImageFeature(),
					new ImageFeature(),
					new ImageFeature(),
					new ImageFeature(),
					new SeparatorFeature(input: true, pro: false),
					new ImageFeature()
				});
				PaidPlans = new ObservableCollection<PaidPlanViewModel>();
				inAppsConfigs = osParams.Config.InAppsConfigs;
				// Deferred query over inAppsConfigs, enumerated again below so that the order
				// follows the config.
				IEnumerable<string> inApps = inAppsConfigs.Select((InAppConfig config) => config.InApp);
				try
				{
					PlansInfo plansInfo = await GetPlansInfo(inAppsConfigs);
					PlansInfo plansInfo2 = plansInfo;
					ConcurrentDictionary<string, Task<PaidPlanViewModel>> plans = new ConcurrentDictionary<string, Task<PaidPlanViewModel>>();
					// An in-app with no priced plan is skipped. For example, configs A, B, C where
					// B's plan is null give view models for A and C only.
					Parallel.ForEach(inApps, delegate(string inApp)
					{
						Plan value;
						if (plansInfo2.Plans.TryGetValue(inApp, out value) && value != null)
						{
							plans.TryAdd(inApp, InitPlan(value, inApp, oneStepFeaturesProvider));
						}
					});
					// Awaiting all tasks first means the loop below reads results that have
					// already completed.
					await Task.WhenAll(plans.Values);
					// Parallel completion order is ignored; plans are added in config order.
					foreach (string item in inApps)
					{
						Task<PaidPlanViewModel> value2;
						if (plans.TryGetValue(item, out value2))
						{
							PaidPlanViewModel paidPlanViewModel = await value2;
							PaidPlans.Add(paidPlanViewModel);
						}
					}
					if (!string.IsNullOrWhiteSpace(fallbackInAppConfig.InApp))
					{
						string text = fallbackInAppConfig.DiscountCode;
						// Same discount rule as everywhere here: the config's code is used unless
						// IsBriveria is true, in which case RequestDiscountCode replaces it.
						if (partnerDiscount.IsBriveria())
						{
							text = partnerDiscount.RequestDiscountCode();
						}
						fallback = await ((IPricingInfoService)checkoutService).GetPlanInfo(fallbackInAppConfig.InApp, text);
					}
					(PaidPlans.FirstOrDefault((PaidPlanViewModel plan) => plan.IsPreselected) ?? PaidPlans.First()).IsSelected = true;
					// The preselected plan, or else the first, was just marked selected; First
					// throws when no plan loaded, which lands in the catch. Because SelectedPlan
					// is computed, it needs this explicit notification.
					RaisePropertyChanged("SelectedPlan");
					PlansLoaded = true;
				}
				catch
				{
					// Any exception from pricing, features or selection closes the dialog instead
					// of showing a half-built list.
					OneStepDialogResult parameters2 = new OneStepDialogResult(fromCatch: true);
					RaiseRequestClose(parameters2);
				}
			}
		}

		/// <summary>
		/// Fetches prices sequentially, one await per config. Dictionary.Add throws on a duplicate
		/// InApp, which OnDialogOpened's catch turns into a close.
		/// </summary>
		private async Task<PlansInfo> GetPlansInfo(IEnumerable<InAppConfig> inAppsConfigs)
		{
			PlansInfo plansInfo = new PlansInfo
			{
				Plans = new Dictionary<string, Plan>()
			};
			PlansInfo plansInfo2 = plansInfo;
			foreach (InAppConfig config in inAppsConfigs)
			{
				string text = config.DiscountCode;
				if (partnerDiscount.IsBriveria())
				{
					text = partnerDiscount.RequestDiscountCode();
				}
				Plan plan = await ((IPricingInfoService)checkoutService).GetPlanInfo(config.InApp, text);
				plansInfo2.Plans.Add(config.InApp, plan);
			}
			return plansInfo2;
		}

		/// <summary>
		/// Closes the dialog, reports the click with the selected plan's trial availability
		/// (default when absent) and elapsed time, then hands off to the upgrader. OfferFallback is
		/// passed as a callback.
		/// </summary>
		private void Upgrade()
		{
			IsBusy = true;
			RaiseRequestClose(null);
			trialAvailability.TrialAvailabilities.TryGetValue(SelectedPlan.InApp, out var value);
			ga4Analytics.TrackPremiumClicked(userFlowData, "one-step dialog", value, timeOfCreationUtc.SinceUtcNow());
			// Yields null when no config matches the selected in-app.
			string text = inAppsConfigs.FirstOrDefault((InAppConfig config) => config.InApp == SelectedPlan.InApp)?.DiscountCode;
			if (partnerDiscount.IsBriveria())
			{
				text = partnerDiscount.RequestDiscountCode();
			}
			upgrader.Upgrade(clickedBy, SelectedPlan.InApp, text, userFlowData, OfferFallback);
			IsBusy = false;
		}

		/// <summary>
		/// Closing first and then offering the fallback means the fallback dialog replaces this
		/// one.
		/// </summary>
		private async void ExplicitClose()
		{
			RaiseRequestClose(null);
			await OfferFallback();
		}

		private void SignIn()
		{
			RaiseRequestClose(null);
			LoginDialogParameters parameters = new LoginDialogParameters(clickedBy, "SignInButtonText", "LoginDialogBasicEditingDescription");
			new CommonDialogService().ShowLoginDialog(parameters);
		}

		/// <summary>
		/// Clears every flag and then sets it on the clicked plan, keeping exactly one plan
		/// selected.
		/// </summary>
		private void SelectPlan(EventToCommandArgs args)
		{
			PaidPlanViewModel plan = (PaidPlanViewModel)args.CommandParameter;
			foreach (PaidPlanViewModel paidPlan in PaidPlans)
			{
				paidPlan.IsSelected = false;
			}
			PaidPlans.FirstOrDefault((PaidPlanViewModel paidPlan) => paidPlan == plan).IsSelected = true;
			RaisePropertyChanged("SelectedPlan");
		}

		/// <summary>
		/// Combines pricing from planInfo with the matching config's type and flags, the features
		/// fetched for this in-app, and its trial availability.
		/// </summary>
		private async Task<PaidPlanViewModel> InitPlan(Plan planInfo, string inApp, OneStepFeaturesProvider oneStepFeaturesProvider)
		{
			InAppConfig plan = inAppsConfigs.FirstOrDefault((InAppConfig cfg) => cfg.InApp == inApp);
			string highlightText = GetHighlightText(plan.Type);
			FeaturesResult featuresResult = await ((IPayments)brivoViaService.Api).GetFeaturesInapp(inApp, default(CancellationToken));
			IEnumerable<FeatureSupport> planFeatures = oneStepFeaturesProvider.GetPlanFeatures(Features, featuresResult, plan.IsHighlighted);
			trialAvailability.TrialAvailabilities.TryGetValue(inApp, out var value);
			// TrialPeriod is cast to uint, as the view model expects.
			return new PaidPlanViewModel(inApp, plan.IsHighlighted, planInfo.AdditionalInfo.PlanDisplayName, planFeatures, planInfo.Price.PricePerMonth, planInfo.Price.PricePerMonthWithDiscount, planInfo.Price.FullPriceWithDiscount, (uint)planInfo.TrialPeriod, plan.Type, plan.IsHighlighted, plan.IsSelected, highlightText, value);
		}

		/// <summary>
		/// Shows the fallback dialog only when a fallback plan was fetched at open time. Otherwise
		/// it does nothing and returns a completed task.
		/// </summary>
		private Task OfferFallback()
		{
			if (fallback != null)
			{
				string text = fallbackInAppConfig.DiscountCode;
				if (partnerDiscount.IsBriveria())
				{
					text = partnerDiscount.RequestDiscountCode();
				}
				IDialogParameters parameters = new FallbackDialogParameters(fallback, fallbackInAppConfig.InApp, userFlowData, text);
				new CommonDialogService().ShowOneStepFallbackDialog(parameters);
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// Maps the plan type to a localized badge: "Family" gives BestValueLabel,
		/// "HomeAndBusiness" gives OneOffLabel, and "Personal", "Ultimate" or any other type gives
		/// BestSellerLabel.
		/// </summary>
		private string GetHighlightText(string type)
		{
			if (type == "Personal" || type == "Ultimate")
			{
				return LocalizersRegistry.Localize("BestSellerLabel");
			}
			if (type == "Family")
			{
				return LocalizersRegistry.Localize("BestValueLabel");
			}
			if (type == "HomeAndBusiness")
			{
				return LocalizersRegistry.Localize("OneOffLabel");
			}
			return LocalizersRegistry.Localize("BestSellerLabel");
		}
	}
}
