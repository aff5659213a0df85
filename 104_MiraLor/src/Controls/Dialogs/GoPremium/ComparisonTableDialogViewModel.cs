/*
 * View model for the comparison dialog. It projects the shared row data into free and premium
 * columns and reads its parameters when the dialog opens. When asked, it fetches the trial length
 * in the background. The command tracks the click, requests the dialog to close, then awaits the
 * premium offers. GoPremium reads the flow data and trigger that OnDialogOpened stores, so the two
 * share that state.
 */
using System.Linq;
using MiraLor.Utils;

namespace MiraLor.Controls.Dialogs.GoPremium
{
    public class ComparisonTableDialogViewModel : MiraLor.Dialogs.ViewModels.AutoCloseOnPremiumViewModel
    {
        private readonly DialogServices.IDialogsService dialogService;
        private readonly Utils.Analytics.IGA4Analytics analytics;
        private readonly Dialogs.Trial.TrialDurationGetter trialDurationGetter;
        private readonly TagManager.Providers.InApps.IInApps inAppsProvider;
        private readonly BrivoVia.Upgrade.IUpgrader upgrader;
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;

        /// <summary>
        /// Assigned only when OnDialogOpened receives comparison-table parameters; it is passed to
        /// analytics in both OnDialogOpened and GoPremium.
        /// </summary>
        private Utils.Analytics.GA4UserFlowData userFlowData;
        private string userTrigger;

        private bool hasTrial;
        private bool isLoading;
        private int trialPeriod;
        private bool isBusy;

        public ComparisonTableDialogViewModel(
            DialogServices.IDialogsService dialogsService,
            Utils.Analytics.IGA4Analytics analytics,
            Dialogs.Trial.TrialDurationGetter trialDurationGetter,
            TagManager.Providers.InApps.IInApps inAppsProvider,
            ComparisonTableData comparisonTableData,
            BrivoVia.Upgrade.IUpgrader upgrader,
            AppMode.IApplicationMode applicationMode,
            QuareFen.Core.Contracts.Interfaces.ILogger logger)
            : base(applicationMode)
        {
            // DelegateCommand is built without a CanExecute predicate, so the command stays
            // executable while IsBusy is true.
            GoPremiumCommand = new Prism.Commands.DelegateCommand(GoPremium);

            this.dialogService = dialogsService;
            this.analytics = analytics;
            this.trialDurationGetter = trialDurationGetter;
            this.inAppsProvider = inAppsProvider;
            this.upgrader = upgrader;
            this.logger = logger;
            AppFeatures = comparisonTableData.Get();
            // AppFeatures is enumerated once for each projection. ToList fixes each column, so
            // bindings reuse the same row objects instead of running the projection again. Both
            // lists have the same length and order as AppFeatures.
            FreeFeatures = AppFeatures
                .Select(feature => feature.ToFreePlanFeature())
                .ToList();
            PremiumFeatures = AppFeatures
                .Select(feature => feature.ToPremiumPlanFeature())
                .ToList();

            // Start point for the click duration that GoPremium reports; it is measured from
            // construction, not from when the dialog is shown.
            TimeOfCreationUtc = System.DateTime.UtcNow;
        }

        public System.Collections.Generic.IEnumerable<AppItemBase> AppFeatures { get; }

        public System.Collections.Generic.IEnumerable<PlanFeatureBase> FreeFeatures { get; }

        public System.Collections.Generic.IEnumerable<PlanFeatureBase> PremiumFeatures { get; }

        protected System.DateTime TimeOfCreationUtc { get; }

        public bool IsBusy
        {
            get => isBusy;
            protected set => SetProperty(ref isBusy, value);
        }

        public bool HasTrial
        {
            get => hasTrial;
            private set => SetProperty(ref hasTrial, value);
        }

        public int TrialPeriod
        {
            get => trialPeriod;
            // Every assignment rebuilds Title from the shared start-trial format string, even when
            // the value is unchanged. For example, 14 is placed into that string's placeholder.
            set
            {
                SetProperty(ref trialPeriod, value);
                Title = string.Format(
                    QuareFen.Localization.Resources.SharedStrings.StartTrialTitle,
                    TrialPeriod);
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            private set => SetProperty(ref isLoading, value);
        }

        public System.Windows.Input.ICommand GoPremiumCommand { get; }

        public override void OnDialogOpened(QuareFen.Framework.Wpf.DialogService.IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // For any other parameter type, the flow data, trigger and trial state keep their
            // current values, but the hint-shown event below is still tracked.
            if (parameters is DialogServices.Parameters.ComparisonTableDialogParameters autoCloseParams)
            {
                userFlowData = autoCloseParams.UserFlowData;
                AddUserFlowDataIfMissing();
                userTrigger = autoCloseParams.UserTrigger;

                HasTrial = autoCloseParams.IsTrialAvailable;
                // The passed period is set first, so the title shows it until the fetched period
                // replaces it.
                TrialPeriod = autoCloseParams.TrialPeriod;
                if (HasTrial && autoCloseParams.ShouldInitTrial)
                {
                    // Not awaited, so OnDialogOpened returns and tracks the hint while the trial
                    // length is still loading.
                    InitTrialPeriod().Forget(logger);
                }
            }

            analytics.TrackPremiumHintShown(userFlowData, HasTrial);
        }

        private async void GoPremium()
        {
            // Time elapsed since TimeOfCreationUtc, sent as the click duration.
            var duration = TimeOfCreationUtc.SinceUtcNow();
            analytics.TrackPremiumHintClicked(userFlowData, duration);

            // Close is requested before the offers call, so the dialog does not wait on the offers
            // to finish.
            RaiseRequestClose();
            await upgrader.ShowPremiumOffers(false, userTrigger, userFlowData);
        }

        private void AddUserFlowDataIfMissing()
        {
            // Runs right after userFlowData is taken from the parameters, tagging the flow with
            // this dialog's hint type.
            userFlowData.TryAddHintType("Comparison table per module");
        }

        private async System.Threading.Tasks.Task InitTrialPeriod()
        {
            IsBusy = true;
            try
            {
                IsBusy = true;
                IsLoading = true;

                // ConfigureAwait(true) resumes on the captured UI context, so the TrialPeriod
                // setter and its Title update run on the dispatcher thread.
                TrialPeriod = await trialDurationGetter
                    .GetTrialPeriodForSubscription(inAppsProvider.InApps())
                    .ConfigureAwait(true);
            }
            catch
            {
                // On any exception, the dialog is closed and a generic error dialog is shown
                // instead, so no partly loaded period stays on screen.
                RaiseRequestClose();
                dialogService.ShowGenericErrorDialog();
            }
            finally
            {
                // Runs after both success and failure, so the busy and loading flags always end
                // cleared.
                IsBusy = false;
                IsLoading = false;
            }
        }
    }
}
