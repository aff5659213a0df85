using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the storage add-on offer: what opened it and the analytics flow it belongs to.
    /// </summary>
    public class OneOffAddOnDialogParameters : IDialogParameters
    {
        public OneOffAddOnDialogParameters(string clickedBy, GA4UserFlowData userFlowData)
        {
            ClickedBy = clickedBy;
            UserFlowData = userFlowData;
        }

        public string ClickedBy { get; }

        public GA4UserFlowData UserFlowData { get; }
    }
}
