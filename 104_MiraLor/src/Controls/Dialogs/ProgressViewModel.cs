/*
 * A wizard step that only carries the localized please-wait text as Message. It has no commands,
 * and its back step comes from the caller.
 */
namespace MiraLor.Controls.Dialogs
{
    using QuareFen.Localization.Resources;

    public class ProgressViewModel : WizardStepViewModel
    {
        public ProgressViewModel(IStepTransition stepTransition, string defaultNavigateBackStep)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.Message = SharedStrings.WebLogin_PleaseWait;
        }

        public override string Id => "Progress";

        public string Message { get; private set; }
    }
}
