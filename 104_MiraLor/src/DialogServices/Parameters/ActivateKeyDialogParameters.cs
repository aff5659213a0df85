using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the activate-with-key wizard: what opened it and, where one is already known (a key
    /// bought with a plan), the key to activate.
    /// </summary>
    public class ActivateKeyDialogParameters : IDialogParameters
    {
        public ActivateKeyDialogParameters(string triggeredBy, string pendingActivationKey = null)
        {
            TriggeredBy = triggeredBy;
            PendingActivationKey = pendingActivationKey;
        }

        public string TriggeredBy { get; }

        public string PendingActivationKey { get; }
    }
}
