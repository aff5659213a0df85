/*
 * Reads the rate-product settings from the PDF editor's tag manager XML file and falls back to the
 * built-in default whenever loading gives nothing or fails.
 */
using OfficeSuite.TagManager.RateProduct;

using MiraLor.TagManager;


namespace MiraLor.Controls.Dialogs.RateProduct.RateProductConfigProvider
{
    internal class UwpPdfEditorRateProductConfigurationProvider : IRateProductConfigurationProvider
    {
        #region IRateProductConfigurationProvider

        public UwpRateProductConfiguration Provide()
        {
            var serializer = new TagManagerXmlSerializer<OfficeSuite.TagManager.UwpPdfExtraTagManagerConfiguration>(PathConstants.PdfExtraTagManagerConfigurationFile);

            try
            {
                // A null loaded configuration and a missing rate-product section both yield the
                // default.
                return serializer.Load()?.UwpPdfExtraRateProductConfiguration ?? UwpRateProductConfiguration.Default;
            }
            catch (OfficeSuite.TagManager.TagManagerLoadingException)
            {
                // A loading failure is swallowed, so callers always get a usable configuration.
                return UwpRateProductConfiguration.Default;
            }
        }

        #endregion
    }
}
