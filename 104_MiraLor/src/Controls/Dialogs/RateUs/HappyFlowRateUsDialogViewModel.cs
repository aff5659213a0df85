using System;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices;
using MiraLor.HappyFlow;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.RateUs;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.RateUs
{
    /// <summary>
    /// The happy flow's automatic rate-us prompt: Yes opens the review page, No the negative rate
    /// page; the answer (a close without one is a dismissal) is reported once, with the
    /// don't-ask-again choice, to the happy flow that showed it.
    /// </summary>
    public class HappyFlowRateUsDialogViewModel : DialogAware
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly IEngagementDialogsSessionState engagementDialogsSessionState;

        private RateUsConfiguration configuration;
        private Action<HappyFlowDialogOutcome> outcomeReported;
        private string triggeredBy;
        private bool doNotShowAgain;

        public HappyFlowRateUsDialogViewModel(IGA4Analytics ga4Analytics, IEngagementDialogsSessionState engagementDialogsSessionState)
        {
            this.ga4Analytics = ga4Analytics;
            this.engagementDialogsSessionState = engagementDialogsSessionState;

            RateUsPositiveCommand = new DelegateCommand(() => Answer(HappyFlowDialogResponse.Positive, "Yes", configuration?.RateUsPositiveAnonymousUrlWpf));
            RateUsNegativeCommand = new DelegateCommand(() => Answer(HappyFlowDialogResponse.Negative, "No", NegativeRateUrl));
        }

        public ICommand RateUsPositiveCommand { get; }

        public ICommand RateUsNegativeCommand { get; }

        public bool DoNotShowAgain
        {
            get => doNotShowAgain;
            set => SetProperty(ref doNotShowAgain, value);
        }

        private string NegativeRateUrl =>
            string.IsNullOrEmpty(configuration?.RateUsNegativeUrlWpf) ? configuration?.RateUsNegativeUrl : configuration.RateUsNegativeUrlWpf;

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is HappyFlowRateUsDialogParameters happyFlowParameters)
            {
                configuration = happyFlowParameters.Configuration;
                outcomeReported = happyFlowParameters.OutcomeReported;
                triggeredBy = happyFlowParameters.TriggeredBy;
            }

            engagementDialogsSessionState.WasEngagementDialogShown = true;
            ga4Analytics.TrackRateUsShown(triggeredBy);
        }

        public override void OnDialogClosed()
        {
            if (outcomeReported != null)
            {
                ga4Analytics.TrackRateUsClicked(triggeredBy, "Dismiss");
                Report(HappyFlowDialogResponse.Dismiss);
            }
        }

        private void Answer(HappyFlowDialogResponse response, string clickAction, string url)
        {
            ga4Analytics.TrackRateUsClicked(triggeredBy, clickAction);
            Report(response);
            RaiseRequestClose(null);

            if (!string.IsNullOrEmpty(url))
            {
                UriUtils.OpenSafe(url);
            }
        }

        private void Report(HappyFlowDialogResponse response)
        {
            // Reported once: an answer clears the callback, so the close that follows reports nothing.
            Action<HappyFlowDialogOutcome> report = outcomeReported;
            outcomeReported = null;
            report?.Invoke(new HappyFlowDialogOutcome(response, DoNotShowAgain));
        }
    }
}
