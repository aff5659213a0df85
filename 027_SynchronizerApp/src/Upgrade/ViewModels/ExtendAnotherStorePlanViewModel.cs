/*
 * Extend-plan prompt for a plan bought in another store. Its extend command does not extend
 * anything. It moves the wizard to the "AnotherStoreExistingSubscription" step and passes along
 * the origin store id and name captured at construction. That step reads them back in its
 * OnNavigatedTo.
 */
using System.Windows.Input;
using MiraLor.Controls.Dialogs;
using Prism.Commands;
using SynchronizerApp.Upgrade.TransitionArgs;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class ExtendAnotherStorePlanViewModel : ExtendPlanBaseViewModel
    {
        private readonly string originStoreId;
        private readonly string originStoreName;

        public ExtendAnotherStorePlanViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            TelreZoPlanInfo newPlanInfo, string originStore, string storeOriginName)
            : base(stepTransition, defaultNavigateBackStep, newPlanInfo)
        {
            originStoreId = originStore;
            originStoreName = storeOriginName;
            ExtendPlanCommand = new DelegateCommand(ExtendAnotherStorePlan);
        }

        public override string Id => "ExtendPremium.ExtendAnotherStorePlanPrompt";

        /// <summary>
        /// Satisfies the abstract member of ExtendPlanBaseViewModel. It is assigned once in the
        /// constructor.
        /// </summary>
        public override ICommand ExtendPlanCommand { get; }
        
        private void ExtendAnotherStorePlan()
        {
            // The state name must equal AnotherStoreSubscriptionViewModel.Id for the transition to
            // land on that step.
            this.stepTransition.GoToState(
                "AnotherStoreExistingSubscription",
                new AnotherExistingSubscriptionArgs(this.originStoreId, this.originStoreName));
        }
    }
}
