/*
 * Holds default GA4 measurement id and API secret pairs for each product on WPF and UWP, and
 * returns them as GoogleAnalyticsConfiguration objects. The WPF getters choose between a
 * production and a test pair based on a flag, while the UWP getters take no flag and return the
 * production pair.
 */
using OfficeSuite.TagManager.GoogleAnalytics;

namespace MiraLor.Utils.Analytics;

public class GA4DefaultConfigFactory
{
    #region OfficeSuite.Wpf.

    /// <summary>
    /// Each region declares one product and platform: a measurement id and an API secret for
    /// production and for test.
    /// </summary>
    private const string OfficeSuiteWpfDefaultProdId = "<OFFICESUITE_GA4_PROD_MEASUREMENT_ID>";
    private const string OfficeSuiteWpfDefaultTestId = "<OFFICESUITE_GA4_TEST_MEASUREMENT_ID>";

    private const string OfficeSuiteWpfDefaultProdApiSecret = "<OFFICESUITE_GA4_PROD_API_SECRET>";
    private const string OfficeSuiteWpfDefaultTestApiSecret = "<OFFICESUITE_GA4_TEST_API_SECRET>";

    #endregion

    #region OfficeSuite.Uwp.

    private const string OfficeSuiteUwpDefaultProdId = "<OFFICESUITE_GA4_PROD_MEASUREMENT_ID>";
    private const string OfficeSuiteUwpDefaultTestId = "<OFFICESUITE_GA4_TEST_MEASUREMENT_ID>";

    private const string OfficeSuiteUwpDefaultProdApiSecret = "<OFFICESUITE_GA4_PROD_API_SECRET>";
    private const string OfficeSuiteUwpDefaultTestApiSecret = "<OFFICESUITE_GA4_TEST_API_SECRET>";

    #endregion

    #region OfficeSuitePdfExtraView.Wpf

    private const string PdfExtraWpfDefaultProdId = "<PDFEXTRA_GA4_PROD_MEASUREMENT_ID>";
    private const string PdfExtraWpfDefaultTestId = "<PDFEXTRA_GA4_TEST_MEASUREMENT_ID>";

    private const string PdfExtraWpfDefaultProdApiSecret = "<PDFEXTRA_GA4_PROD_API_SECRET>";
    private const string PdfExtraWpfDefaultTestApiSecret = "<PDFEXTRA_GA4_TEST_API_SECRET>";

    #endregion

    #region OfficeSuitePdfExtraView.Uwp

    private const string PdfExtraUwpDefaultProdId = "<PDFEXTRA_GA4_PROD_MEASUREMENT_ID>";
    private const string PdfExtraUwpDefaultTestId = "<PDFEXTRA_GA4_TEST_MEASUREMENT_ID>";

    private const string PdfExtraUwpDefaultProdApiSecret = "<PDFEXTRA_GA4_PROD_API_SECRET>";
    private const string PdfExtraUwpDefaultTestApiSecret = "<PDFEXTRA_GA4_TEST_API_SECRET>";

    #endregion

    #region TelreZo.Wpf

    private const string TelreZoWpfDefaultProdId = "<TELREZO_GA4_PROD_MEASUREMENT_ID>";
    private const string TelreZoWpfDefaultTestId = "<TELREZO_GA4_TEST_MEASUREMENT_ID>";
    private const string TelreZoWpfDefaultProdApiSecret = "<TELREZO_GA4_PROD_API_SECRET>";
    private const string TelreZoWpfDefaultTestApiSecret = "<TELREZO_GA4_TEST_API_SECRET>";

    #endregion

    #region TelreZo.Uwp

    private const string TelreZoUwpDefaultProdId = "<TELREZO_GA4_PROD_MEASUREMENT_ID>";
    private const string TelreZoUwpDefaultTestId = "<TELREZO_GA4_TEST_MEASUREMENT_ID>";
    private const string TelreZoUwpDefaultProdApiSecret = "<TELREZO_GA4_PROD_API_SECRET>";
    private const string TelreZoUwpDefaultTestApiSecret = "<TELREZO_GA4_TEST_API_SECRET>";

    #endregion

    /// <summary>
    /// When isProduction is true this gives the OfficeSuite WPF production id with its production
    /// secret; when false, the test id with the test secret. The two are never mixed across
    /// environments.
    /// </summary>
    public GoogleAnalyticsConfiguration GetWpfOfficeSuiteDefaultAnalyticsConfig(bool isProduction)
    {
        return isProduction
            ? new GoogleAnalyticsConfiguration(OfficeSuiteWpfDefaultProdId, OfficeSuiteWpfDefaultProdApiSecret)
            : new GoogleAnalyticsConfiguration(OfficeSuiteWpfDefaultTestId, OfficeSuiteWpfDefaultTestApiSecret);
    }

    /// <summary>
    /// Takes no flag, so OfficeSuite UWP always gets its production id and secret.
    /// </summary>
    public GoogleAnalyticsConfiguration GetUwpOfficeSuiteDefaultAnalyticsConfig()
    {
        return new GoogleAnalyticsConfiguration(OfficeSuiteUwpDefaultProdId, OfficeSuiteUwpDefaultProdApiSecret);
    }

    /// <summary>
    /// Chooses the PdfExtra WPF pair the same way: production id and secret when isProduction is
    /// true, the test pair when false.
    /// </summary>
    public GoogleAnalyticsConfiguration GetWpfPdfExtraDefaultAnalyticsConfig(bool isProduction)
    {
        return isProduction
            ? new GoogleAnalyticsConfiguration(PdfExtraWpfDefaultProdId, PdfExtraWpfDefaultProdApiSecret)
            : new GoogleAnalyticsConfiguration(PdfExtraWpfDefaultTestId, PdfExtraWpfDefaultTestApiSecret);
    }

    /// <summary>
    /// PdfExtra UWP always gets its production id and secret, whatever the build.
    /// </summary>
    public GoogleAnalyticsConfiguration GetUwpPdfExtraDefaultAnalyticsConfig()
    {
        return new GoogleAnalyticsConfiguration(PdfExtraUwpDefaultProdId, PdfExtraUwpDefaultProdApiSecret);
    }

    /// <summary>
    /// Same production/test choice as the other WPF configs, for TelreZo.
    /// </summary>
    public GoogleAnalyticsConfiguration GetWpfTelreZoDefaultAnalyticsConfig(bool isProduction)
    {
        return isProduction
            ? new GoogleAnalyticsConfiguration(TelreZoWpfDefaultProdId, TelreZoWpfDefaultProdApiSecret)
            : new GoogleAnalyticsConfiguration(TelreZoWpfDefaultTestId, TelreZoWpfDefaultTestApiSecret);
    }

    /// <summary>
    /// TelreZo UWP always gets its production pair, since this getter takes no environment flag.
    /// </summary>
    public GoogleAnalyticsConfiguration GetUwpTelreZoDefaultAnalyticsConfig()
    {
        return new GoogleAnalyticsConfiguration(TelreZoUwpDefaultProdId, TelreZoUwpDefaultProdApiSecret);
    }
}
