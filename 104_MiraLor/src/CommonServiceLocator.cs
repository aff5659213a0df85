using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;

namespace MiraLor
{
    /// <summary>
    /// Services of the suite that code without a container of its own reads from the application's
    /// service locator.
    /// </summary>
    public static class CommonServiceLocator
    {
        public static IGA4Analytics GA4Analytics => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IGA4Analytics>();

        public static ITrialAvailability TrialAvailability => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrialAvailability>();

        public static MiraLor.OfficeSuiteUrl.IOfficeSuiteUrlBuilder OfficeSuiteBuilder => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.OfficeSuiteUrl.IOfficeSuiteUrlBuilder>();

        public static QuareFen.Constants.AppInfo.BrivoViaAppInfo AppInfo => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<QuareFen.Constants.AppInfo.BrivoViaAppInfo>();

        public static MiraLor.TagManager.Providers.IExportPdfFormatProvider ExportPdfFormats => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.TagManager.Providers.IExportPdfFormatProvider>();

        public static MiraLor.DialogServices.IDialogsService DialogsService => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.DialogServices.IDialogsService>();

        public static MiraLor.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures PremiumFeatures => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures>();
    }
}
