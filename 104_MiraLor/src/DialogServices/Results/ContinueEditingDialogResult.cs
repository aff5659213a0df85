using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// Result of the continue-editing dialog: GoToSignIn when the user chose to sign in,
    /// StartFreeTrial when the user chose the free trial.
    /// </summary>
    public class ContinueEditingDialogResult : IDialogResult
    {
        public ContinueEditingDialogResult(bool goToSignIn, bool startFreeTrial)
        {
            GoToSignIn = goToSignIn;
            StartFreeTrial = startFreeTrial;
        }

        public bool GoToSignIn { get; }

        public bool StartFreeTrial { get; }
    }
}
