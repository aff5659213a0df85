using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the personal promotion on the featured plan priced with the promotion's discount code;
    /// IsAutoPrompted tells whether the application opened it by itself.
    /// </summary>
    public class PersonalPromoDialogParameters : IDialogParameters
    {
        public PersonalPromoDialogParameters(OfficeSuitePlanInfo personalInfo, bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData, string discountCode)
        {
            PersonalInfo = personalInfo;
            IsAutoPrompted = isAutoPrompted;
            ClickedBy = clickedBy;
            UserFlowData = userFlowData;
            DiscountCode = discountCode;
        }

        public OfficeSuitePlanInfo PersonalInfo { get; }

        public bool IsAutoPrompted { get; }

        public string ClickedBy { get; }

        public GA4UserFlowData UserFlowData { get; }

        public string DiscountCode { get; }
    }
}
