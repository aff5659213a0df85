/*
 * Loads the in-app billing configuration from the PDF Extra tag manager file using the WPF PDF
 * Extra type. It returns InAppBillingConfiguration.DefaultPdfExtra when the load yields null or
 * throws TagManagerLoadingException.
 */
using MiraLor.TagManager;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.InAppBilling;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class PdfExtraInAppBillingConfigProvider : IInAppBillingConfigProvider
    {
        public InAppBillingConfiguration Provide()
        {
            var tagManagerSerializer =
                new TagManagerXmlSerializer<WpfPdfExtraTagManagerConfiguration>(PathConstants.PdfExtraTagManagerConfigurationFile);
            
            try
            {
                // A null document or a missing billing section both lead to the PDF Extra default.
                return tagManagerSerializer.Load()?.InAppBillingConfiguration ?? InAppBillingConfiguration.DefaultPdfExtra;
            }
            catch (TagManagerLoadingException e)
            {
                return InAppBillingConfiguration.DefaultPdfExtra;
            }
        }
    }
}
