using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.RateUs
{
    /// <summary>
    /// The rate-us prompt: Yes opens the review page, No the feedback recorder (or the negative
    /// rate page where recording is not available); either counts as rated. Subclasses give the
    /// pages and what is stored when the prompt opens and when it is rated.
    /// </summary>
    public abstract class RateUsDialogViewModel : DialogAware
    {
        private const string EntryPoint = "RateUs";

        protected readonly ISharedSettingsRepository sharedSettingsRepository;

        private readonly IGA4Analytics ga4Analytics;
        private readonly IEngagementDialogsSessionState engagementDialogsSessionState;
        private readonly IRecordFeedbackDialogService recordFeedbackDialogService;
        private readonly IRecordFeedbackSession recordFeedbackSession;

        private string triggeredBy = EntryPoint;
        private bool rateClicked;

        protected RateUsDialogViewModel(
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository,
            IEngagementDialogsSessionState engagementDialogsSessionState,
            IRecordFeedbackDialogService recordFeedbackDialogService,
            IRecordFeedbackSession recordFeedbackSession)
        {
            this.ga4Analytics = ga4Analytics;
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.engagementDialogsSessionState = engagementDialogsSessionState;
            this.recordFeedbackDialogService = recordFeedbackDialogService;
            this.recordFeedbackSession = recordFeedbackSession;

            RateUsPositiveCommand = new DelegateCommand(RateUsPositive);
            RateUsNegativeCommand = new DelegateCommand(RateUsNegative);
        }

        public ICommand RateUsPositiveCommand { get; }

        public ICommand RateUsNegativeCommand { get; }

        protected abstract string PositiveRateApplicationUrl { get; }

        protected abstract string NegativeRateApplicationUrl { get; }

        /// <summary>
        /// The review page for a Yes; by default the positive rate page as it stands.
        /// </summary>
        protected virtual Task<string> ResolvePositiveRateApplicationUrlAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(PositiveRateApplicationUrl);
        }

        protected abstract void UpdateSettingsOnOpen();

        protected abstract void UpdateSettingsOnRate();

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is RateUsDialogParameters rateUsParameters)
            {
                triggeredBy = rateUsParameters.TriggeredBy;
            }

            engagementDialogsSessionState.WasEngagementDialogShown = true;
            UpdateSettingsOnOpen();
            ga4Analytics.TrackRateUsShown(triggeredBy);
        }

        public override void OnDialogClosed()
        {
            if (!rateClicked)
            {
                ga4Analytics.TrackRateUsClicked(triggeredBy, "Dismiss");
            }
        }

        private async void RateUsPositive()
        {
            ga4Analytics.TrackRateUsClicked(triggeredBy, "Yes");
            Rated();

            string url = await ResolvePositiveRateApplicationUrlAsync(CancellationToken.None);
            UriUtils.OpenSafe(url);
        }

        private void RateUsNegative()
        {
            ga4Analytics.TrackRateUsClicked(triggeredBy, "No");
            Rated();

            if (recordFeedbackSession.IsAvailable)
            {
                recordFeedbackDialogService.ShowRecordFeedbackDialog(EntryPoint, NegativeRateApplicationUrl);
            }
            else
            {
                UriUtils.OpenSafe(NegativeRateApplicationUrl);
            }
        }

        private void Rated()
        {
            // Set before closing, so the close is not also tracked as a dismissal.
            rateClicked = true;
            UpdateSettingsOnRate();
            RaiseRequestClose(null);
        }
    }
}
