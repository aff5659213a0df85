using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Tells the licence agreement dialog whether an earlier version of the agreement was accepted.
    /// </summary>
    public class EulaDialogParameters : IDialogParameters
    {
        public EulaDialogParameters(bool wasEarlierVersionAccepted)
        {
            WasEarlierVersionAccepted = wasEarlierVersionAccepted;
        }

        public bool WasEarlierVersionAccepted { get; }
    }
}
