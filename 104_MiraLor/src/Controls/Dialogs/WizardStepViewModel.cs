/*
 * Base for wizard step view models. It keeps the transition used to move on or close the wizard,
 * the step to return to on Back, and a bindable busy flag, with empty navigation and closing hooks
 * that a step overrides as needed.
 */
using Prism.Mvvm;
using System;

namespace MiraLor.Controls.Dialogs
{
    public abstract class WizardStepViewModel : BindableBase, IWizardStep
    {
        protected IStepTransition stepTransition;

        /// <summary>
        /// Read by the wizard's GoBack; null or whitespace disables going back from this step.
        /// </summary>
        private string navigateBackStepId;

        private bool isBusy;

        public WizardStepViewModel(IStepTransition stepTransition, string defaultNavigateBackStep)
        {
            this.stepTransition = stepTransition;
            NavigateBackStepId = defaultNavigateBackStep;
        }

        public WizardStepViewModel(IStepTransition stepTransition) : this(stepTransition, null)
        {
        }

        /// <summary>The transition the step was created with, for steps that move on or finish the wizard.</summary>
        protected IStepTransition StepTransition => stepTransition;

        public abstract string Id { get; }

        /// <summary>
        /// Virtual so a step can derive its own busy state; the protected setter raises change
        /// notification.
        /// </summary>
        public virtual bool IsBusy
        {
            get => isBusy;
            protected set => SetProperty(ref isBusy, value);
        }

        public string NavigateBackStepId
        {
            get => navigateBackStepId;
            protected set => SetProperty(ref navigateBackStepId, value);
        }

        /// <summary>
        /// Virtual and get-only, so a step changes it only by overriding.
        /// </summary>
        public virtual bool IsCloseAllowed { get; } = true;

        public virtual void OnNavigatedFrom()
        {

        }

        /// <summary>
        /// On every GoToState the wizard calls this overload and then the one with arguments, so a
        /// step overrides whichever it needs.
        /// </summary>
        public virtual void OnNavigatedTo(string navigateFrom)
        {

        }

        public virtual void OnNavigatedTo(string navigateFrom, Controls.Dialogs.DialogStepTransitions.ITransitionArguments transitionArguments)
        {

        }

        /// <summary>
        /// Moves the wizard on to another step, handing it the arguments.
        /// </summary>
        protected void GoToState(string stepId, Controls.Dialogs.DialogStepTransitions.ITransitionArguments parameter = null) =>
            stepTransition.GoToState(stepId, parameter);

        /// <summary>
        /// Ends the wizard without a result.
        /// </summary>
        protected void Finish() => stepTransition.Finish();

        public virtual void OnWizardExplicitClose()
        {
        }

        public virtual void OnWizardClosing(Action cancelAction)
        {
        }
    }
}
