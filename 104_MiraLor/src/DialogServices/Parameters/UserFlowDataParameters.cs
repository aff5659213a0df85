using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Hands a promotion dialog the analytics flow it was opened in and what the user did to open it.
    /// </summary>
    public class UserFlowDataParameters : IDialogParameters
    {
        public UserFlowDataParameters(GA4UserFlowData userFlowData, string userTrigger)
        {
            UserFlowData = userFlowData;
            UserTrigger = userTrigger;
        }

        public GA4UserFlowData UserFlowData { get; }

        public string UserTrigger { get; }
    }
}
