/*
 * Gathers payment inputs for PDF Extra. The cart-URL class awaits the app-links service and picks
 * its three PDF Extra cart addresses. The provider class reads in-app billing settings from a
 * tag-manager XML file and falls back to the built-in PDF Extra defaults.
 */
using OfficeSuite.TagManager.InAppBilling;

using System;
using System.Threading.Tasks;

using MiraLor.AppLinksService;
using MiraLor.Controls.Dialogs.Payment;

namespace PDFEditorApp.Payment
{
    public class PdfExtraCartUrls : ICartUrls
    {
        readonly OfficeSuiteAppLinksService officeSuiteAppLinksService;

        public PdfExtraCartUrls(OfficeSuiteAppLinksService officeSuiteAppLinksService)
        {
            this.officeSuiteAppLinksService = officeSuiteAppLinksService;
        }

        /// <summary>
        /// Each call queries the links service again. The URLs go to the constructor by position:
        /// personal, personal with trial, then redirect.
        /// </summary>
        public async Task<InAppCartUrls> Load()
        {
            var appLinksUrls = await officeSuiteAppLinksService.LoadUrls();

            return new InAppCartUrls(
                appLinksUrls.PdfExtraCartUrlPersonal,
                appLinksUrls.PdfExtraCartUrlPersonalWithTrial,
                appLinksUrls.PdfExtraCartUrlRedirect);
        }
    }

    public class PdfExtraInAppBillingConfigProvider
    {
        public InAppBillingConfiguration Provide()
        {
            InAppBillingConfiguration inAppBillingConfiguration;

            var defaultConfigStorage =
                new MiraLor.TagManager.TagManagerXmlSerializer<OfficeSuite.TagManager.WpfPdfExtraTagManagerConfiguration>(MiraLor.PathConstants.PdfExtraTagManagerConfigurationFile);

            try
            {
                // If Load returns null or has no billing section, the ?? falls through to the
                // defaults.
                inAppBillingConfiguration = defaultConfigStorage.Load()?.InAppBillingConfiguration
                 ?? InAppBillingConfiguration.DefaultPdfExtra;
            }
            catch (OfficeSuite.TagManager.TagManagerLoadingException)
            {
                // Only this loading exception is absorbed; other exceptions from Load reach the
                // caller.
                inAppBillingConfiguration = InAppBillingConfiguration.DefaultPdfExtra;
            }


            return inAppBillingConfiguration;
        }
    }
}
