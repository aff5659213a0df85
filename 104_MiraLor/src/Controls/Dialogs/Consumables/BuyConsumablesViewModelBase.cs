/*
 * Base wizard step for choosing and buying a consumable pack, shared by the store-specific
 * subclasses. On navigation it reads the click source and flow data. It then loads the pack list
 * by running the subclass's GetConsumablesData alongside a units settings request, and joins both
 * with the configs passed in. The user picks one pack at a time; BuyTokensCommand is enabled only
 * while the step is not busy and a pack is selected, and it calls the subclass's BuyConsumables.
 * Load failures are logged, end the wizard and show a generic error dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Logging;
using QuareFen.Telemetry;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.TagManager.Consumables;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public abstract class BuyConsumablesViewModelBase : WizardStepViewModel
    {
        protected readonly IBrivoViaService brivoViaService;
        protected readonly IGA4Analytics ga4Analytics;
        protected readonly ITelemetry telemetry;

        protected bool consumablesLoaded;

        protected string clickedBy;
        protected GA4UserFlowData userFlowData;
        /// <summary>
        /// Set once in the constructor; subclasses pass its elapsed time to purchase-click
        /// analytics.
        /// </summary>
        protected DateTime timeOfCreationUtc;

        public override string Id { get; } = "BuyTokens";

        protected BuyConsumablesViewModelBase(IStepTransition stepTransition, string defaultNavigateBackStep, ConsumableID consumableID, IBrivoViaService brivoViaService, Uri loadingAnimationUri, IGA4Analytics ga4Analytics, ITelemetry telemetry)
            : base(stepTransition, defaultNavigateBackStep)
        {
            timeOfCreationUtc = DateTime.UtcNow;
            ConsumableID = consumableID;
            this.brivoViaService = brivoViaService;
            this.ga4Analytics = ga4Analytics;
            this.telemetry = telemetry;
            LoadingAnimationUri = loadingAnimationUri;
            SelectConsumableCommand = new DelegateCommand<EventToCommandArgs>(SelectConsumable);
            // ObservesProperty re-evaluates the can-execute check whenever IsBusy or
            // SelectedConsumable raises a change.
            BuyTokensCommand = new DelegateCommand(BuyConsumables, () => !IsBusy && SelectedConsumable != null)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => SelectedConsumable);
        }

        /// <summary>
        /// Computed from the IsSelected flags rather than stored, so code that changes those flags
        /// must raise this change notification by hand, as SelectConsumable and OnNavigatedTo do.
        /// </summary>
        public ConsumableViewModel SelectedConsumable => Consumables?.FirstOrDefault(consumable => consumable.IsSelected);

        public ObservableCollection<ConsumableViewModel> Consumables { get; private set; }

        public ICommand SelectConsumableCommand { get; }

        public ICommand BuyTokensCommand { get; }

        public Uri LoadingAnimationUri { get; }

        public bool ConsumablesLoaded
        {
            get => consumablesLoaded;
            private set => SetProperty(ref consumablesLoaded, value);
        }

        public ConsumableID ConsumableID { get; }

        public override async void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            try
            {
                // Any other argument type is turned into an exception, so it follows the same
                // error path as a load failure.
                if (transitionArguments is ConsumablesDialogParameters consumablesTransitionArguments)
                {
                    // clickedBy and userFlowData are assigned before InitConsumables because
                    // subclasses read them while loading.
                    clickedBy = consumablesTransitionArguments.ClickedBy;
                    userFlowData = consumablesTransitionArguments.UserFlowData;
                    ga4Analytics.TrackPremiumShownStep1(userFlowData, ConsumableID.AnalyticsScreenName, "add-on");
                    await InitConsumables(consumablesTransitionArguments.ConsumableConfigs);
                    this.RaisePropertyChanged(nameof(SelectedConsumable));
                    // Set only after the list and its selection are built, so it stays false on
                    // any failure.
                    ConsumablesLoaded = true;
                }
                else
                {
                    throw new ArgumentException($"parameters argument must be from type '{typeof(ConsumablesDialogParameters)}'");
                }
            }
            catch (Exception ex)
            {
                // Reached both for a wrong argument type and for errors rethrown by
                // InitConsumables.
                Log.WriteError(nameof(BuyConsumablesFromFennoVexViewModel), $"Failed to show {ConsumableID.BrivoViaId} dialog with ex: {ex}");
                stepTransition.Finish();
                new GenericErrorDialog().ShowDialog();
            }
        }

        private void SelectConsumable(EventToCommandArgs args)
        {
            // The cast throws InvalidCastException if the command parameter is not a
            // ConsumableViewModel.
            ConsumableViewModel consumableVm = (ConsumableViewModel)args.CommandParameter;
            foreach (ConsumableViewModel consumable in Consumables)
            {
                consumable.IsSelected = false;
            }

            // Matching by reference keeps exactly one pack selected; First throws if the parameter
            // is not an item of this collection.
            Consumables.First(consumable => ReferenceEquals(consumable, consumableVm)).IsSelected = true;

            RaisePropertyChanged(nameof(SelectedConsumable));
        }

        private async Task InitConsumables(IEnumerable<ConsumableConfig> consumableConfigs)
        {
            Consumables = new ObservableCollection<ConsumableViewModel>();
            HashSet<string> consumableInApps = consumableConfigs.Select(config => config.InApp).ToHashSet();
            // Both requests start before either is awaited, so the subclass's data fetch and the
            // settings call run concurrently.
            Task<IEnumerable<ConsumableData>> consumablesDataTask = GetConsumablesData(consumableInApps);
            ConsumableSettingsRequest consumableSettingsRequest = new ConsumableSettingsRequest()
            {
                InAppIds = consumableInApps
            };
            Login.Bag.User user = brivoViaService.User;
            Task<ConsumableSettings> consumableSettingsTask;
            // Logged-in users send account and token with the settings request; everyone else uses
            // the overload without them.
            if (user.IsLogged)
            {
                consumableSettingsTask =
                    brivoViaService.Api.GetConsumableSettings(user.Account, user.Token, consumableSettingsRequest,
                        CancellationToken.None);
            }
            else
            {
                consumableSettingsTask = brivoViaService.Api.GetConsumableSettings(consumableSettingsRequest, CancellationToken.None);
            }
            try
            {
                await Task.WhenAll(consumablesDataTask, consumableSettingsTask);
                IEnumerable<ConsumableData> consumablesData = await consumablesDataTask;
                // ToDictionary throws on a duplicate InApp in the configs, and the catch below
                // logs that, ends the wizard and rethrows.
                Dictionary<string, ConsumableConfig> consumableConfigsMapping = consumableConfigs.ToDictionary(config => config.InApp, config => config);
                // Items keep the subclass's order. After the loop the first preselected pack is
                // selected, or the first pack if none is preselected; an empty list makes First
                // throw into the catch.
                foreach (ConsumableData consumableData in consumablesData)
                {
                    string inApp = consumableData.InApp;
                    // The indexer throws KeyNotFoundException if a subclass returns an in-app that
                    // is not in the configs.
                    bool isHighlighted = consumableConfigsMapping[inApp].IsHighlighted;
                    bool isPreselected = consumableConfigsMapping[inApp].IsSelected;
                    // Already completed by WhenAll, so this await returns at once on every pass.
                    ConsumableSettings consumableTokenSettings = await consumableSettingsTask;
                    long units = GetConsumableUnits(consumableTokenSettings, inApp);
                    ConsumableViewModel consumableVm = new ConsumableViewModel(inApp, consumableData.Title, units, isPreselected, consumableData.Price, isHighlighted);
                    Consumables.Add(consumableVm);
                }

                (Consumables.FirstOrDefault(consumable => consumable.IsPreselected) ?? Consumables.First()).IsSelected = true;
            }
            catch (Exception ex)
            {
                Log.WriteError(nameof(BuyConsumablesFromFennoVexViewModel), $"Failed to init consumables with ex: {ex}");
                telemetry.SendException($"Failed to init {ConsumableID.BrivoViaId}.", ex);
                stepTransition.Finish();
                throw;
            }
        }

        protected abstract Task<IEnumerable<ConsumableData>> GetConsumablesData(
            HashSet<string> consumableInApps);

        private long GetConsumableUnits(ConsumableSettings consumableSettings, string inApp)
        {
            // Example: for BrivoViaId "text_ai" and in-app "x" this reads
            // InAppItems["x"].UnitsResultMap["text_ai"].UnitsInPeriod; either missing key throws
            // KeyNotFoundException.
            return consumableSettings.InAppItems[inApp].UnitsResultMap[ConsumableID.BrivoViaId].UnitsInPeriod;
        }

        protected abstract void BuyConsumables();
    }
}
