/*
 * Wizard base for activating a license key after sign-in. When a sign-in step finishes, it runs
 * activation before showing the next step. It decides, from the current step and the requested
 * next step id, whether a transition counts as a completed sign-in (ShouldTryActivate). If so, it
 * replaces the normal navigation with ActivateAfterWebLogin, whose step id result is shown. The
 * mode passed in is both the step that performs activation and the fallback step when activation
 * returns nothing; only two mode values are accepted.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.BrivoVia;
using System;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs
{
    public abstract class ActivateWithKeyWizardViewModelBase : WizardViewModel
    {
        protected ICountryCodesProvider _countryCodesProvider;
        protected string _triggeredBy;
        protected string _activateWithKeyMode;

        public ActivateWithKeyWizardViewModelBase(IClosableDialog closableView, string triggeredBy, string activateWithKeyMode)
            : base(closableView)
        {
            // This runs after the base constructor, so the base is already built when an
            // unsupported mode throws.
            if (!IsActivateWithKeyModeValid(activateWithKeyMode))
            {
                throw new ArgumentException("Not supported Activate With Key Mode");
            }

            _countryCodesProvider = new ResourceCountryCodesLoader();
            _triggeredBy = triggeredBy;
            _activateWithKeyMode = activateWithKeyMode;
        }

        /// <summary>
        /// Sign-in completions are intercepted here; all other moves go to the base wizard
        /// navigation.
        /// </summary>
        public async override void GoToState(string stepId, ITransitionArguments transitionArguments)
        {
            // Captured before the await because CurrentStep is reassigned once activation
            // completes.
            IWizardStep previousStep = CurrentStep;

            if (ShouldTryActivate(previousStep, stepId))
            {
                // Activation is awaited before CurrentStep changes, so the old step stays current
                // while it runs.
                CurrentStep = GetStep(await ActivateAfterWebLogin());
                previousStep.OnNavigatedFrom();
                CurrentStep.OnNavigatedTo(previousStep.Id);
                // Both OnNavigatedTo overloads are called, the plain one first, so steps
                // overriding either one get notified.
                CurrentStep.OnNavigatedTo(previousStep.Id, transitionArguments);
            }
            else
            {
                base.GoToState(stepId, transitionArguments);
            }
        }

        /// <summary>
        /// Returns true for four cases: Facebook or Google login going anywhere but its back step;
        /// AccountIdLogin or ChangePsswordWithCode finishing with a null next id; CreateAccount
        /// moving to AccountCreatedSuccessfully; and VerifyNumber going anywhere but its back step.
        /// For example, GoogleLogin with back step "Login" asked to go to "Login" returns false,
        /// and the move is ordinary back navigation.
        /// </summary>
        private bool ShouldTryActivate(IWizardStep currentStep, string nextStepId)
        {
            if (currentStep.Id == "FacebookLogin" || currentStep.Id == "GoogleLogin")
            {
                if (currentStep.NavigateBackStepId != nextStepId)
                {
                    return true;
                }
            }

            if (currentStep.Id == "AccountIdLogin" || 
                currentStep.Id == "ChangePsswordWithCode") 
            {
                if (nextStepId == null)
                {
                    return true;
                }
            }

            if (currentStep.Id == "CreateAccount" && nextStepId == "AccountCreatedSuccessfully")
            {
                return true;
            }

            if (currentStep.Id == "VerifyNumber" &&
                currentStep.NavigateBackStepId != nextStepId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the id of the step to show. An account that is already premium skips activation
        /// and goes to "GoPremiumFinish". Otherwise the mode's step does the activation; an empty
        /// or whitespace result lands on that same activation step, and any other result is used as
        /// the step id.
        /// </summary>
        private async Task<string> ActivateAfterWebLogin()
        {
            if (BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremium)
            {
                return "GoPremiumFinish";
            }

            // The step registered under the mode id must be an ActivateWithKeyViewModel, or this
            // cast throws.
            ActivateWithKeyViewModel activateViewModel = (ActivateWithKeyViewModel) GetStep(_activateWithKeyMode);
            var activationResult = await activateViewModel.ActivateWithKeyCore();
            return string.IsNullOrWhiteSpace(activationResult) ? _activateWithKeyMode : activationResult;
        }

        /// <summary>
        /// Exactly "ActivateWithKey" and "MandatoryKeySubscription" pass; the check is
        /// case-sensitive.
        /// </summary>
        private bool IsActivateWithKeyModeValid(string activateWithKeyMode)
        {
            return activateWithKeyMode == "ActivateWithKey"
                || activateWithKeyMode == "MandatoryKeySubscription";
        }
    }
}
