namespace MiraLor.HappyFlow
{
    /// <summary>
    /// The result of presenting the happy-flow dialog: the user's response plus whether
    /// they checked the permanent "do not show again" opt-out.
    /// </summary>
    public sealed class HappyFlowDialogOutcome
    {
        /// <summary>
        /// Both values are fixed at construction; the outcome is immutable.
        /// </summary>
        public HappyFlowDialogOutcome(HappyFlowDialogResponse response, bool permanentOptOut)
        {
            Response = response;
            PermanentOptOut = permanentOptOut;
        }

        public HappyFlowDialogResponse Response { get; }

        /// <summary>
        /// True when the user checked "do not show again".
        /// </summary>
        public bool PermanentOptOut { get; }
    }
}
