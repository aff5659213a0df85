/*
 * Builds the same autodiscover-subdomain URL as ExchangeXmlConfigurationUrl2, but over plain HTTP
 * instead of HTTPS.
 */
namespace OfficeSuite.Mail.AutoConfiguration
{
    internal class ExchangeXmlConfigurationUrl3 : ServerConfigurationUrl
    {
        public override string GetUrl(EmailAddress email)
        {
            return string.Format(exchangeXmlConfigUrlTemplate, email.Domain);
        }

        #region Private Constants

        private readonly string exchangeXmlConfigUrlTemplate = "http://autodiscover.{0}/autodiscover/autodiscover.xml";
        #endregion
    }
}
