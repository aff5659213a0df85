/*
 * Drives the dialog that starts a trial without a card. Opening reads the trial length, trigger
 * and GA4 flow data from the parameters and may fetch the configured trial length in the
 * background. For a logged-in user, the start command runs the trial processor and then opens the
 * trial-started dialog. For any other user, it closes and opens email registration with the same
 * values.
 */
using MiraLor.Utils;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
	public class TrialWithoutCardDialogViewModel : GoPremiumWithoutCardDialogBaseViewModel
    {
        private readonly QuareFen.BrivoVia.IBrivoViaService brivoViaService;
        private readonly MiraLor.DialogServices.IDialogsService dialogsService;
        private readonly TrialSubscriptionProcessor trialSubscriptionProcessor;
        private readonly MiraLor.Controls.Dialogs.Trial.TrialConfigProvider.ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider;
        private readonly MiraLor.Utils.Analytics.IGA4Analytics analytics;
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
        /// <summary>
        /// Set only from TrialDurationParameters in OnDialogOpened, then handed unchanged to the
        /// trial processor and to the next dialog's parameters.
        /// </summary>
        private MiraLor.Utils.Analytics.GA4UserFlowData userFlowData;
        private string userTrigger;

        private bool isLoading;
        private int trialPeriod;

        public TrialWithoutCardDialogViewModel(
            ITrialDialogData trialDialogData,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            MiraLor.DialogServices.IDialogsService dialogsService,
            TrialSubscriptionProcessor trialSubscriptionProcessor,
            MiraLor.Controls.Dialogs.Trial.TrialConfigProvider.ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider,
            MiraLor.Utils.Analytics.IGA4Analytics analytics,
            QuareFen.Core.Contracts.Interfaces.ILogger logger)
            : base(trialDialogData)
        {
            StartTrialCommand = new Prism.Commands.DelegateCommand(StartTrial);

            this.brivoViaService = brivoViaService;
            this.dialogsService = dialogsService;
            this.trialSubscriptionProcessor = trialSubscriptionProcessor;
            this.trialWithoutCardConfigProvider = trialWithoutCardConfigProvider;
            this.analytics = analytics;
            this.logger = logger;
        }

        public override void OnDialogOpened(QuareFen.Framework.Wpf.DialogService.IDialogParameters parameters)
        {
            if (parameters is MiraLor.DialogServices.Parameters.TrialDurationParameters trialDurationParameters)
            {
                // The passed day count is shown first; Init may overwrite it once the fetch
                // completes.
                TrialPeriod = trialDurationParameters.TrialDays;
                this.userTrigger = trialDurationParameters.UserTrigger;
                this.userFlowData = trialDurationParameters.UserFlowData;

                // Runs after userFlowData is taken from the parameters, so this dialog's hint type
                // and flow tag the object received from the caller.
                AddUserFlowDataIfMissing();

                if (trialDurationParameters.ShouldInitTrialPeriod)
                {
                    // Started without being awaited, so OnDialogOpened returns and the shown event
                    // is tracked while the fetch is still running.
                    Init().Forget();
                }
            }

            analytics.TrackPremiumHintShown(this.userFlowData, "start trial w/o cc");
        }

        private void AddUserFlowDataIfMissing()
        {
            this.userFlowData.TryAddHintType("Comparison table per module");
            this.userFlowData.TryAddFlow("start_trial_no_cc");
        }

        public int TrialPeriod
        {
            get => trialPeriod;
            private set => SetProperty(ref trialPeriod, value);
        }

        public System.Windows.Input.ICommand StartTrialCommand { get; }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        private async void StartTrial()
        {
            // Time elapsed since the view model's creation time, reported with the click event.
            var elapsedTime = TimeOfCreationUtc.SinceUtcNow();

            analytics.TrackPremiumHintClicked(this.userFlowData, elapsedTime);

            if (brivoViaService.User.IsLogged)
            {
                try
                {
                    IsBusy = true;

                    // The same configured InApp value that Init uses to look up the trial length.
                    var trialInApp = trialWithoutCardConfigProvider.GetTrialWithoutCardConfiguration().TrialWithoutCardInApp;
                    var trialProcessResult = await trialSubscriptionProcessor.Process(trialInApp, userFlowData);
                    if (trialProcessResult.TrialStarted)
                    {
                        // Awaited before closing, so purchases are refreshed by the time the
                        // started dialog is requested.
                        await brivoViaService.RefreshPurchase();
                        RaiseRequestClose(null);
                        var trialDurationParameters = new MiraLor.DialogServices.Parameters.TrialDurationParameters(TrialPeriod, userFlowData, userTrigger);
                        dialogsService.ShowTrialWithoutCardStartedDialog(trialDurationParameters);
                    }
                    else
                    {
                        // A failure reported by the processor shows its own error text and closes
                        // the dialog. A thrown exception instead shows a generic message and
                        // leaves the dialog open.
                        GaldeTix.Show(trialProcessResult.ErrorText, OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
                        RaiseRequestClose(null);
                    }
                }
                catch (System.Exception ex)
                {
                    logger.LogError(ex);

                    GaldeTix.Show(
                        OfficeSuite.Localization.LocalizersRegistry.Localize("OSM_GenericErrorMessage"),
                        OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle"),
                        GaldeTixButton.OK,
                        GaldeTixImage.Error);
                }
                finally
                {
                    // Runs on every path, including after a caught exception, so IsBusy is cleared
                    // whenever the attempt ends.
                    IsBusy = false;
                }
            }
            else
            {
				// Closes before opening email registration, handing on the current TrialPeriod,
				// flow data and trigger.
				RaiseRequestClose(null);
				var parameters = new MiraLor.DialogServices.Parameters.TrialDurationParameters(TrialPeriod, userFlowData, userTrigger);
				dialogsService.ShowEmailRegistrationDialog(parameters);
			}
        }

        /// <summary>
        /// Reads the features of the configured trial InApp from the API and sets TrialPeriod from
        /// its DefaultValidity through TrialDurationConvertor. Any failure closes the dialog and
        /// shows the generic error dialog.
        /// </summary>
        private async System.Threading.Tasks.Task Init()
        {
            IsBusy = true;
            IsLoading = true;

            try
            {
                var trialWithoutCardConfiguration = trialWithoutCardConfigProvider.GetTrialWithoutCardConfiguration();

                var featuresResult = await brivoViaService.Api.GetFeaturesInapp(
                    trialWithoutCardConfiguration.TrialWithoutCardInApp);
                TrialPeriod = new TrialDurationConvertor().MillisecondsToDays(featuresResult.DefaultValidity);
            }
            catch
            {
                RaiseRequestClose(null);
                dialogsService.ShowGenericErrorDialog();
            }
            finally
            {
                IsBusy = false;
                IsLoading = false;
            }
        }
    }
}
