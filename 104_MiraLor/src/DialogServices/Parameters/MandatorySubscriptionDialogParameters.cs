using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the mandatory subscription wizard; TriggeredBy names what opened it.
    /// </summary>
    public class MandatorySubscriptionDialogParameters : IDialogParameters
    {
        public MandatorySubscriptionDialogParameters(string triggeredBy)
        {
            TriggeredBy = triggeredBy;
        }

        public string TriggeredBy { get; }
    }
}
