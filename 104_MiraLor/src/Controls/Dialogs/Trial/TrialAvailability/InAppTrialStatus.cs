namespace MiraLor.Controls.Dialogs.Trial.TrialAvailability
{
    /// <summary>
    /// Whether an in-app's trial can be started, and whether this user or device has used it.
    /// </summary>
    public class InAppTrialStatus
    {
        public InAppTrialStatus(bool isAvailable, bool isConsumed)
        {
            IsAvailable = isAvailable;
            IsConsumed = isConsumed;
        }

        public bool IsAvailable { get; }

        public bool IsConsumed { get; }
    }
}
