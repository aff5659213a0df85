/*
 * Carries a consumable title and a token count as immutable values, passed as the arguments of a
 * dialog step transition.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using System;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    public class AITokensSuccessArguments : ITransitionArguments
    {
        public AITokensSuccessArguments(String consumableTitle, long numberOfTokens)
        {
            ConsumableTitle = consumableTitle;
            NumberOfTokens = numberOfTokens;
        }

        public String ConsumableTitle { get; }
        public long NumberOfTokens { get; }
    }
}
