using System;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// One step of a wizard dialog, known to the wizard by its Id.
    /// </summary>
    public interface IWizardStep
    {
        string Id { get; }

        /// <summary>
        /// The step that the wizard's back command goes to; none when empty.
        /// </summary>
        string NavigateBackStepId { get; }

        bool IsCloseAllowed { get; }

        void OnNavigatedFrom();

        void OnNavigatedTo(string navigateFrom);

        void OnNavigatedTo(string navigateFrom, DialogStepTransitions.ITransitionArguments transitionArguments);

        void OnWizardExplicitClose();

        void OnWizardClosing(Action cancelAction);
    }
}
