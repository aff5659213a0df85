using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.WinBack;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the extend-licence dialog: the whole days left until the licence expires, how urgent
    /// that is, the analytics flow it belongs to and whether a trial is still available.
    /// </summary>
    public class ExtendLicenseDialogParameters : IDialogParameters
    {
        public ExtendLicenseDialogParameters(int daysUntilExpiration, WinBackSeverity severity, GA4UserFlowData userFlowData, bool isTrialAvailable)
        {
            DaysUntilExpiration = daysUntilExpiration;
            Severity = severity;
            UserFlowData = userFlowData;
            IsTrialAvailable = isTrialAvailable;
        }

        public int DaysUntilExpiration { get; }

        public WinBackSeverity Severity { get; }

        public GA4UserFlowData UserFlowData { get; }

        public bool IsTrialAvailable { get; }
    }
}
