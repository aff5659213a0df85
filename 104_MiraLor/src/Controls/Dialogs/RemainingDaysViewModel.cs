/*
 * Trial wizard step that shows how many trial days remain. It records each time it is displayed in
 * the shared trial dialog data.
 */
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs
{
    class RemainingDaysViewModel : TrialStepViewModel
    {
        private string remainingDaysDialogTitle;
        private ITrialDialogData _trialDialogData;

        public RemainingDaysViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, int remainingDays, ITrialDialogData trialDialogData)
            : base(stepTransition, defaultNavigateBackStep)
        {
            _trialDialogData = trialDialogData;
            // The localized text is a format string: a {0} in it takes remainingDays, so with 5
            // days "{0}" becomes "5".
            RemainingDaysDialogTitle = string.Format(LocalizersRegistry.Localize("RemainingDaysDialogTitle"), remainingDays);
        }
        public override string Id { get { return "RemainingDays"; } }

        public string RemainingDaysDialogTitle
        {
            get
            {
                return remainingDaysDialogTitle;
            }
            private set
            {
                SetProperty(ref remainingDaysDialogTitle, value);
            }
        }

        /// <summary>
        /// Each display bumps the view count and stamps the current UTC time before the base
        /// handling runs. Callers that cap views can then read how often and when it was last
        /// shown.
        /// </summary>
        public override void OnNavigatedTo(string navigateFrom)
        {
            _trialDialogData.DaysLeftViewCountOfViews++;
            _trialDialogData.DaysLeftViewLastDisplayUtc = System.DateTime.UtcNow;
            base.OnNavigatedTo(navigateFrom);
        }
    }
}
