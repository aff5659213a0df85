using System;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.HappyFlow;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.Controls.Dialogs.RateUs
{
    /// <summary>
    /// What the automatic rate-us prompt of the happy flow is shown with: its configuration, the
    /// account it was approved for, and where the user's answer is reported.
    /// </summary>
    public class HappyFlowRateUsDialogParameters : IDialogParameters
    {
        public HappyFlowRateUsDialogParameters(
            string triggeredBy,
            string languageCode,
            RateUsConfiguration configuration,
            string approvedAccountId,
            bool requiresApprovedAccount,
            Action<HappyFlowDialogOutcome> outcomeReported)
        {
            TriggeredBy = triggeredBy;
            LanguageCode = languageCode;
            Configuration = configuration;
            ApprovedAccountId = approvedAccountId;
            RequiresApprovedAccount = requiresApprovedAccount;
            OutcomeReported = outcomeReported;
        }

        public string TriggeredBy { get; }

        public string LanguageCode { get; }

        public RateUsConfiguration Configuration { get; }

        public string ApprovedAccountId { get; }

        public bool RequiresApprovedAccount { get; }

        public Action<HappyFlowDialogOutcome> OutcomeReported { get; }
    }
}
