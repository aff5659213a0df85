namespace Synchronizer.Common
{
    /// <summary>
    /// Defines the possible actions for propagating the result of a comparison.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// What to apply to the other side after comparing.
        /// </summary>
        Add,
        Update,
        Remove
    }
}
