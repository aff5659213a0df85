/*
 * Step-based dialog navigation. GoToState jumps to a step id with optional arguments that default
 * to null, Finish ends the dialog with or without an IDialogResult, and SetResult supplies a
 * result separately.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs
{
    public interface IStepTransition
    {
        void GoToState(string stepId, ITransitionArguments transitionArguments = null);

        void Finish();

        void Finish(IDialogResult dialogResult);

        void SetResult(IDialogResult dialogResult);
    }
}
