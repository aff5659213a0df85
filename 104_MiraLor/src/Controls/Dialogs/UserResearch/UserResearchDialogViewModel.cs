/*
 * Drives a user-research invitation dialog. Opening it marks the invite as showing, records that
 * an engagement dialog was shown and reports the impression. Sign up and Not now each report their
 * click, notify the research service and ask the dialog to close. Dismiss only sets a flag, and
 * the decline is reported and passed to the service in OnDialogClosed, which also clears the
 * showing flag on every close.
 */
using Prism.Commands;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.UserResearch
{
    using QuareFen.Framework.Wpf.DialogService;

    public class UserResearchDialogViewModel : DialogAware
    {
        /// <summary>
        /// Action labels passed to TrackUserResearchClicked so each of the three buttons is
        /// reported separately.
        /// </summary>
        private const string YesClickAction = "Yes";
        private const string NotNowClickAction = "NotNow";
        private const string DismissClickAction = "Dismiss";

        private readonly MiraLor.UserProductResearchService.IUserResearchService userResearchService;
        private readonly MiraLor.UserProductResearchService.IUserResearchSessionState sessionState;
        private readonly MiraLor.DialogServices.IEngagementDialogsSessionState engagementDialogsSessionState;
        private readonly MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics;

        /// <summary>
        /// Set only by DismissCommand and read in OnDialogClosed; a close that follows only SignUp
        /// or NotNow leaves it false.
        /// </summary>
        private bool dismissedExplicitly;

        public UserResearchDialogViewModel(MiraLor.UserProductResearchService.IUserResearchService userResearchService,
            MiraLor.UserProductResearchService.IUserResearchSessionState sessionState,
            MiraLor.DialogServices.IEngagementDialogsSessionState engagementDialogsSessionState,
            MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics)
        {
            this.userResearchService = userResearchService;
            this.sessionState = sessionState;
            this.engagementDialogsSessionState = engagementDialogsSessionState;
            this.ga4Analytics = ga4Analytics;

            SignUpCommand = new DelegateCommand(SignUp);
            NotNowCommand = new DelegateCommand(NotNow);
            DismissCommand = new DelegateCommand(Dismiss);
        }

        public ICommand SignUpCommand { get; }

        public ICommand NotNowCommand { get; }

        public ICommand DismissCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            sessionState.IsInviteShowing = true;
            engagementDialogsSessionState.WasEngagementDialogShown = true;
            ga4Analytics.TrackUserResearchShown();
        }

        public override void OnDialogClosed()
        {
            sessionState.IsInviteShowing = false;

            // A close counts as a decline only if DismissCommand ran first; otherwise nothing
            // beyond clearing IsInviteShowing happens here.
            if (dismissedExplicitly)
            {
                ga4Analytics.TrackUserResearchClicked(DismissClickAction);
                userResearchService.OnInviteDeclined();
            }
        }

        private void Dismiss()
        {
            // No close is requested here; the dismiss click and OnInviteDeclined are recorded only
            // when the dialog actually closes.
            dismissedExplicitly = true;
        }

        private void SignUp()
        {
            ga4Analytics.TrackUserResearchClicked(YesClickAction);
            userResearchService.AcceptInvite();
            // Null closes the dialog with no result; OnDialogClosed then only clears
            // IsInviteShowing, unless DismissCommand had already run.
            RaiseRequestClose(null);
        }

        private void NotNow()
        {
            ga4Analytics.TrackUserResearchClicked(NotNowClickAction);
            userResearchService.OnInviteClosed();
            RaiseRequestClose(null);
        }
    }
}
