/*
 * Abstract base for extend-plan prompt steps. It keeps the plan info given at construction and
 * requires each subclass to supply the extend command.
 */
using System.Windows.Input;
using MiraLor.Controls.Dialogs;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public abstract class ExtendPlanBaseViewModel : WizardStepViewModel
    {
        public ExtendPlanBaseViewModel(IStepTransition stepTransition,
            string defaultNavigateBackStep,
            TelreZoPlanInfo newPlanInfo)
            : base(stepTransition, defaultNavigateBackStep)
        {
            PlanInfo = newPlanInfo;
        }

        public abstract ICommand ExtendPlanCommand { get; }

        public TelreZoPlanInfo PlanInfo { get; }
        
        /// <summary>
        /// Has no setter, so it stays false unless a subclass overrides it.
        /// </summary>
        public virtual bool HasRemainingDays { get; }
    }
}
