namespace MiraLor.Controls.Dialogs.OneStep
{
    /// <summary>
    /// Represents a detail row of a fallback plan, wherein
    /// <see cref="IsHighlighted"/> marks the row for highlighting.
    /// </summary>
    public class OneStepFallbackPlanDetail
    {
        public OneStepFallbackPlanDetail (string description, bool isHighlighted)
        {
            // The description is stored as given; null is not checked.
            Description = description;
            IsHighlighted = isHighlighted;
        }

        /// <summary>
        /// Rows created with only a description are never highlighted.
        /// </summary>
        public OneStepFallbackPlanDetail (string description)
            : this (description, false)
        {
        }

        public string Description { get; }

        public bool IsHighlighted { get; }
    }
}
