/*
 * Final wizard step showing what was bought: the title, the token count and the feature rows, all
 * filled from the success arguments on navigation.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MiraLor.Controls.Consumables;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public class ConsumablesSuccessViewModel : WizardStepViewModel
    {
        public override string Id { get; } = "Success";
        public string ConsumableTitle { get; private set; }
        public long NumberOfTokens { get; private set; }
        public IEnumerable<ConsumableFeature> Features { get; private set; }
        public ICommand CloseCommand { get; }

        private IConsumableFeatures featuresProvider { get; }

        public ConsumablesSuccessViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IConsumableFeatures consumableFeatures) : base(stepTransition, defaultNavigateBackStep)
        {
            // The close command calls Finish on the step transition this step was built with.
            CloseCommand = new DelegateCommand(stepTransition.Finish);
            featuresProvider = consumableFeatures;
        }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Any other argument type leaves the properties unchanged, which means null and zero
            // on first display.
            if (transitionArguments is BuyConsumablesSuccessArguments buyConsumablesArguments)
            {
                ConsumableTitle = buyConsumablesArguments.ConsumableTitle;
                NumberOfTokens = buyConsumablesArguments.NumberOfTokens;
                // The features depend on the purchased count. TorlatixFeatures, for example,
                // ignores the count and returns its two rows every time.
                Features = featuresProvider.Get(NumberOfTokens);
            }
        }
    }
}
