/*
 * Hosts a wizard dialog. It creates steps on demand through the subclass, caches them by Id, and
 * swaps CurrentStep as steps ask to move on, so a revisited step is the same instance with its
 * earlier state. Moving to the finish step, or calling Finish, raises RequestClose for the dialog
 * service, while SetResult reports a result without closing. Back navigation follows the current
 * step's NavigateBackStepId.
 */
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Framework.Wpf.DialogService;
using System.Collections.Generic;
using System.Windows.Input;
using System;

namespace MiraLor.Controls.Dialogs
{
    public abstract class WizardViewModel : BindableBase, IStepTransition, IDialogAware
    {
        protected readonly string finishStep;

        public WizardViewModel()
        {
            _loginSteps = new Dictionary<string, IWizardStep>();
            // Every wizard uses the GoPremium finish id as its closing step unless ShouldClose is
            // overridden.
            finishStep = GoPremiumWizardViewModel.Steps.Finish.ToString();
        }

        public event Action<IDialogResult> RequestClose;

        protected virtual void OnRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public event Action<IDialogResult> ResultChanged;

        protected virtual void OnResultChanged(IDialogResult dialogResult)
        {
            ResultChanged?.Invoke(dialogResult);
        }

        private IWizardStep _currentStep;
        public virtual IWizardStep CurrentStep
        {
            get => _currentStep;
            protected set => SetProperty(ref _currentStep, value);
        }

        private DelegateCommand _goBackCommand;
        public ICommand GoBackCommand
        {
            get
            {
                return _goBackCommand ?? (_goBackCommand = new DelegateCommand(GoBack));
            }
        }

        protected readonly Dictionary<string, IWizardStep> _loginSteps;

        /// <summary>
        /// Looks up by the requested id but stores under step.Id, so a step whose Id differs from
        /// the id it was created for is recreated on every request.
        /// </summary>
        protected IWizardStep GetStep(string stepId)
        {
            if (!_loginSteps.TryGetValue(stepId, out var step))
            {
                step = CreateStepViewModel(stepId);
                _loginSteps[step.Id] = step;
            }

            return step;
        }

        protected void InitializeFirstStep(string stepId)
        {
            CurrentStep = GetStep(stepId);
            CurrentStep.OnNavigatedTo(null);
        }

        /// <summary>
        /// Calls only the overload with arguments, unlike the one above, so a step that handles
        /// just the one-argument overload is not notified on this path.
        /// </summary>
        protected void InitializeFirstStep(string stepId, Controls.Dialogs.DialogStepTransitions.ITransitionArguments transitionArguments)
        {
            CurrentStep = GetStep(stepId);
            CurrentStep.OnNavigatedTo(null, transitionArguments);
        }

        protected virtual bool ShouldClose(string stepToNavigate) => finishStep == stepToNavigate;

        public virtual void GoToState(string stepId, Controls.Dialogs.DialogStepTransitions.ITransitionArguments transitionArguments = null)
        {
            if (ShouldClose(stepId))
            {
                Finish();
                return;
            }

            var nextStep = GetStep(stepId);
            var previousStep = CurrentStep;
            // CurrentStep changes before the hooks run, so during OnNavigatedFrom and
            // OnNavigatedTo it already refers to the new step.
            CurrentStep = nextStep;

            previousStep?.OnNavigatedFrom();
            // Both overloads run, in this order; navigateFrom is null when no step was current.
            CurrentStep.OnNavigatedTo(previousStep?.Id);
            CurrentStep.OnNavigatedTo(previousStep?.Id, transitionArguments);
        }

        protected abstract IWizardStep CreateStepViewModel(string stepId);

        private void GoBack()
        {
            if (!string.IsNullOrWhiteSpace(CurrentStep.NavigateBackStepId))
            {
                // Back navigation carries no transition arguments.
                GoToState(CurrentStep.NavigateBackStepId);
            }
        }

        public void Finish()
        {
            OnRequestClose(null);
        }

        public void Finish(IDialogResult dialogResult)
        {
            OnRequestClose(dialogResult);
        }

        public void SetResult(IDialogResult dialogResult)
        {
            OnResultChanged(dialogResult);
        }

        public virtual void OnWizardExplicitClose()
        {
            CurrentStep.OnWizardExplicitClose();
        }

        /// <summary>
        /// Never blocks closing here; a subclass can override it to do so.
        /// </summary>
        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
        }

        public virtual void OnWizardClosing(Action cancelAction)
        {
            CurrentStep.OnWizardClosing(cancelAction);
        }
    }
}
