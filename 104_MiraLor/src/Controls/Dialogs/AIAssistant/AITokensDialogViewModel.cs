/*
 * Runs a two-step wizard for buying AI token consumables. The dialog view model checks its
 * parameters, opens the BuyTokens step and creates each step view model on demand, passing itself
 * as the step transition. The buy step fetches store product data and server consumable settings
 * in parallel and builds one selectable item per product with its token count. When the user buys,
 * the step records analytics, then either moves to the Success step with the item's title and
 * token count or finishes the wizard. A failure while loading closes the wizard and shows a
 * generic error dialog, and a converter formats token counts for display.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Telemetry;
using OfficeSuite.Localization;
using OfficeSuite.TagManager.AIAssistant;
using Prism.Commands;
using OfficeSuite.BrivoVia.Data;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.AIAssistant
{
    /// <summary>
    /// Step ids shared by the CreateStepViewModel switch and the GoToState calls; an id with no
    /// matching case makes step creation throw.
    /// </summary>
    public static class AIWizardSteps
    {
        public const string BuyTokens = "BuyTokens";
        public const string Success = "Success";
    }

    /// <summary>
    /// Hosts the purchase wizard; it keeps the services only to hand them to the buy step it
    /// creates.
    /// </summary>
    public class AITokensDialogViewModel : WizardViewModel
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IConsumableStore consumableStore;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITelemetry telemetry;

        public AITokensDialogViewModel(
            IBrivoViaService brivoViaService,
            IConsumableStore consumableStore,
            IGA4Analytics ga4Analytics,
            ITelemetry telemetry)
        {
            this.brivoViaService = brivoViaService;
            this.consumableStore = consumableStore;
            this.ga4Analytics = ga4Analytics;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// The same parameters object becomes the first step's transition arguments, which
        /// BuyAITokensViewModel.OnNavigatedTo also requires to be AITokensDialogParameters.
        /// </summary>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is AITokensDialogParameters p)
            {
                InitializeFirstStep(AIWizardSteps.BuyTokens, p);
            }
            else
            {
                throw new ArgumentException($"{nameof(parameters)} argument must be from " +
                                            $"type '{typeof(AITokensDialogParameters)}'");
            }
        }

        /// <summary>
        /// Called by the wizard base with a step id; both steps get no default back step, and any
        /// other id throws ArgumentException.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep viewModel;

            switch (stepId)
            {
                case AIWizardSteps.BuyTokens:
                    viewModel = new BuyAITokensViewModel(
                        stepTransition: this,
                        defaultNavigateBackStep: null,
                        brivoViaService: brivoViaService,
                        consumableStore: consumableStore,
                        ga4Analytics: ga4Analytics,
                        telemetry: telemetry);
                    break;

                case AIWizardSteps.Success:
                    viewModel = new AITokensSuccessViewModel(stepTransition: this,
                        defaultNavigateBackStep: null);
                    break;

                default:
                    throw new ArgumentException("Not supported Step");
            }

            return viewModel;
        }
    }

    /// <summary>
    /// Loads the purchasable token packs, keeps exactly one selected and runs the purchase.
    /// </summary>
    public class BuyAITokensViewModel : WizardStepViewModel
    {
        private const string ScreenName = "AI Consumables";

        private readonly IBrivoViaService brivoViaService;
        private readonly IConsumableStore consumableStore;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITelemetry telemetry;

        /// <summary>
        /// Raised to true only after the items are built and one is selected; it stays false if
        /// loading fails.
        /// </summary>
        private bool consumablesLoaded;
        /// <summary>
        /// clickedBy and userFlowData are set in OnNavigatedTo and read later by BuyTokens, so a
        /// purchase depends on navigation having happened first.
        /// </summary>
        private string clickedBy;
        private GA4UserFlowData userFlowData;
        /// <summary>
        /// Captured at construction so the premium-click event can report how long the step was
        /// open.
        /// </summary>
        private DateTime timeOfCreationUtc;

        public override string Id { get; } = AIWizardSteps.BuyTokens;

        public BuyAITokensViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
                                    IBrivoViaService brivoViaService,
                                    IConsumableStore consumableStore,
                                    IGA4Analytics ga4Analytics,
                                    ITelemetry telemetry)
            : base(stepTransition, defaultNavigateBackStep)
        {
            timeOfCreationUtc = DateTime.UtcNow;
            this.brivoViaService = brivoViaService;
            this.consumableStore = consumableStore;
            this.ga4Analytics = ga4Analytics;
            this.telemetry = telemetry;

            LoadingAnimationUri = DpiAwareImageTools.GetImageSourceUri("LoadingLogoAnimation", "gif");

            SelectConsumableCommand = new DelegateCommand<EventToCommandArgs>(SelectConsumable);

            // Enabled only when not busy and an item is selected; because SelectedConsumable is
            // computed, its change notification must be raised by hand for ObservesProperty to
            // re-evaluate the command.
            BuyTokensCommand = new DelegateCommand(BuyTokens, () => !IsBusy && SelectedConsumable != null)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => SelectedConsumable);
        }

        /// <summary>
        /// Derived from the IsSelected flags rather than stored; it is null before Consumables
        /// exists or when nothing is selected.
        /// </summary>
        public AIConsumableViewModel SelectedConsumable => Consumables?.FirstOrDefault(static consumable => consumable.IsSelected);

        public ObservableCollection<AIConsumableViewModel> Consumables { get; private set; }

        public ICommand SelectConsumableCommand { get; }

        public ICommand BuyTokensCommand { get; }

        public Uri LoadingAnimationUri { get; }

        public bool ConsumablesLoaded
        {
            get => consumablesLoaded;
            private set => SetProperty(ref consumablesLoaded, value);
        }

        /// <summary>
        /// Because this is async void, exceptions cannot reach the caller, so this catch is the
        /// only handler: it logs, finishes the wizard and shows a generic error dialog, including
        /// for errors rethrown by InitConsumables.
        /// </summary>
        public override async void OnNavigatedTo(
            string navigateFrom,
            ITransitionArguments transitionArguments)
        {
            try
            {
                if (transitionArguments is AITokensDialogParameters p)
                {
                    clickedBy = p.ClickedBy;

                    userFlowData = p.UserFlowData;
                    ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, "add-on");

                    await InitConsumables(p.AiAssistantConfiguration.AIConsumableConfigs);

                    // Raised after loading so the buy command re-evaluates now that an item is
                    // preselected.
                    RaisePropertyChanged(nameof(SelectedConsumable));

                    ConsumablesLoaded = true;
                }
                else
                {
                    throw new ArgumentException("parameters argument must be from " +
                                                $"type '{typeof(AITokensDialogParameters)}'");
                }
            }
            catch (Exception ex)
            {
                QuareFen.Logging.Log.WriteError(nameof(BuyAITokensViewModel), "Failed to show AI Tokens dialog with ex: {0}", ex);

                stepTransition.Finish();
                var genericErrorDialog = new Dialogs.MultiplePlans.GenericErrorDialog();
                genericErrorDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Enforces a single selection by clearing every flag and then setting the flag on the
        /// clicked item; the cast and First throw if the parameter is not one of the loaded items.
        /// </summary>
        private void SelectConsumable(EventToCommandArgs args)
        {
            var consumableVm = (AIConsumableViewModel)args.CommandParameter;

            foreach (var consumable in Consumables)
            {
                consumable.IsSelected = false;
            }

            Consumables.First(consumable => consumable == consumableVm).IsSelected = true;

            RaisePropertyChanged(nameof(SelectedConsumable));
        }

        /// <summary>
        /// Starts both requests before awaiting either, so they run concurrently. After the loop,
        /// the first preselected item is selected, or the first item if none is preselected; an
        /// empty store result makes First throw, which goes to the catch below.
        /// </summary>
        private async Task InitConsumables(IEnumerable<OfficeSuite.TagManager.Consumables.ConsumableConfig> consumableConfigs)
        {
            Consumables = new ObservableCollection<AIConsumableViewModel>();

            // The set removes duplicate ids for the requests. The later ToDictionary call still
            // throws on duplicate InApp values, which ends in the catch.
            var inAppIds = consumableConfigs.Select(static config => config.InApp).ToHashSet();

            Task<IEnumerable<ConsumableData>> consumablesDataTask = consumableStore.GetConsumablesData(inAppIds);

            var parameters = new ConsumableSettingsRequest { InAppIds = inAppIds };

            Dialogs.Login.Bag.User user = brivoViaService.User;
            // A logged-in user's account and token go with the settings request; otherwise the
            // overload without user credentials is used.
            Task<ConsumableSettings> consumableSettingsTask = user.IsLogged
            ? brivoViaService.Api.GetConsumableSettings(user.Account, user.Token, parameters, CancellationToken.None)
            : brivoViaService.Api.GetConsumableSettings(parameters, CancellationToken.None);

            try
            {
                // WhenAll makes a failure of either request surface inside this try, and the later
                // awaits on the finished tasks return their results without waiting.
                await Task.WhenAll(consumablesDataTask, consumableSettingsTask);

                IEnumerable<ConsumableData> consumablesData = await consumablesDataTask;

                var consumableConfigsMapping = consumableConfigs.ToDictionary(static config => config.InApp, static config => config);

                foreach (ConsumableData consumableData in consumablesData)
                {
                    var inApp = consumableData.InApp;
                    // The indexer throws KeyNotFoundException if the store returns a product whose
                    // id is not among the configs.
                    var isHighlighted = consumableConfigsMapping[inApp].IsHighlighted;
                    var isPreselected = consumableConfigsMapping[inApp].IsSelected;
                    // Awaiting inside the loop only reads the result of the already completed
                    // task, so every iteration gets the same settings object.
                    ConsumableSettings consumableSettings = await consumableSettingsTask;

                    var aiTokens = GetAiTokens(consumableSettings, inApp);

                    var consumableVm = new AIConsumableViewModel(inApp, consumableData.Title, aiTokens, isPreselected,
                        consumableData.Price, isHighlighted);

                    Consumables.Add(consumableVm);
                }

                (Consumables.FirstOrDefault(consumable => consumable.IsPreselected)
                             ?? Consumables.First())
                    .IsSelected = true;
            }
            catch (Exception ex)
            {
                // The error is logged and reported and the wizard is finished before rethrowing,
                // so OnNavigatedTo's catch still shows the error dialog.
                QuareFen.Logging.Log.WriteError(nameof(BuyAITokensViewModel), "Failed to init consumables with ex: {0}", ex);

                telemetry.SendException("Failed to init AI consumables.", ex);

                stepTransition.Finish();

                throw;
            }
        }

        /// <summary>
        /// Finds the settings entry whose key equals the in-app id, then that entry's "text_ai"
        /// unit, and returns its UnitsInPeriod; if either lookup finds nothing, First throws into
        /// InitConsumables' catch.
        /// </summary>
        private long GetAiTokens(ConsumableSettings consumableSettings, string inApp)
        {
            return consumableSettings.InAppItems
                                     .First(inAppItem => inAppItem.Key == inApp)
                                     .Value
                                     .UnitsResultMap
                                     .First(unit => unit.Key == "text_ai")
                                     .Value
                                     .UnitsInPeriod;
        }

        private async void BuyTokens()
        {
            // Setting IsBusy disables the buy command while the purchase is in progress.
            IsBusy = true;

            // The last argument is the time elapsed since the step was constructed.
            ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, "add-on", timeOfCreationUtc.SinceUtcNow());

            ConsumablePurchaseResult result = await consumableStore.BuyConsumable(SelectedConsumable.InApp, clickedBy);

            if (result.IsPurchaseSuccessful)
            {
                ga4Analytics.TrackPurchaseSuccess(
                    lastFreeTrialPeriodType: "upgrade",
                    paymentMethod: string.Empty,
                    item_name: result.PurchaseProduct,
                    item_id: SelectedConsumable.InApp,
                    subscriptionPeriod: result.BillingPeriod,
                    freeTrialPeriod: result.TrialPeriod,
                    currencyCode: result.CurrencyCode,
                    value: result.Price,
                    quantity: 1,
                    userFlowData: userFlowData,
                    source: "direct purchase",
                    isSubscription: result.IsSubscription,
                    hasTrial: result.HasTrial,
                    description: null);

                // The title and token count are read before navigating so the Success step can
                // show which pack was bought.
                var parameters = new AITokensSuccessArguments(SelectedConsumable.Title, SelectedConsumable.NumberOfTokens);

                // The wizard result is set to a successful purchase before moving on; on failure
                // no result is set and the wizard just finishes.
                stepTransition.SetResult(new DialogServices.Results.AITokensPurchaseResult(true));
                stepTransition.GoToState(AIWizardSteps.Success, parameters);
            }
            else
            {
                stepTransition.Finish();
            }

            // Resetting IsBusy on both the success and failure paths re-enables the command.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Shows the bought pack's title and token count, and its CloseCommand finishes the wizard.
    /// </summary>
    public class AITokensSuccessViewModel : WizardStepViewModel
    {
        public override string Id { get; } = AIWizardSteps.Success;

        public AITokensSuccessViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep)
            : base(stepTransition, defaultNavigateBackStep)
        {
            CloseCommand = new DelegateCommand(stepTransition.Finish);
        }

        public string ConsumableTitle { get; private set; }
        public long NumberOfTokens { get; private set; }
        public ICommand CloseCommand { get; }

        public override void OnNavigatedTo(
            string navigateFrom,
            ITransitionArguments transitionArguments)
        {
            // Other argument types are ignored, which leaves the title null and the token count
            // zero.
            if (transitionArguments is AITokensSuccessArguments arguments)
            {
                ConsumableTitle = arguments.ConsumableTitle;
                NumberOfTokens = arguments.NumberOfTokens;
            }
        }
    }

    /// <summary>
    /// Formats a long token count into a localized string with a configurable number of leading
    /// non-breaking spaces.
    /// </summary>
    public class AITokensToSpecificFormatConverter : StringToLocalizeStringAdvancedConverter
    {
        public int NumberOfPrefixSpaces { get; set; }

        public override object Convert(object aiTokens, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not a long, or a missing Key, make the converter return the input
            // unchanged.
            if (aiTokens != null && Key != null && aiTokens is long tokens)
            {
                // The custom group separator makes N0 write 1500000 as "1 500 000", with no
                // decimals.
                var formatInfo = new NumberFormatInfo
                {
                    NumberGroupSeparator = " "
                };

                string adjustedAiTokens = tokens.ToString("N0", formatInfo);

                // The localized text for Key is used as a composite format, with the grouped
                // number filling its {0} slot.
                string adjustedAiTokensText = string.Format(LocalizersRegistry.Localize(Key), adjustedAiTokens);
                // Adds NumberOfPrefixSpaces non-breaking spaces (U+00A0) in front, so a value of 2
                // gives two leading spaces that a line wrap won't separate from the text; a
                // negative value makes the string constructor throw.
                adjustedAiTokensText = new string('\xA0', NumberOfPrefixSpaces) + adjustedAiTokensText;

                return adjustedAiTokensText;
            }

            return aiTokens;
        }
    }
}
