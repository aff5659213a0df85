/*
 * Builds an HTTPS autodiscover URL on the "autodiscover." subdomain of the email's domain, which
 * is read anew on each GetUrl call.
 */
namespace OfficeSuite.Mail.AutoConfiguration
{
    internal class ExchangeXmlConfigurationUrl2 : ServerConfigurationUrl
    {
        public override string GetUrl(EmailAddress email)
        {
            return string.Format(exchangeXmlConfigUrlTemplate, email.Domain);
        }

        #region Private Constants

        private readonly string exchangeXmlConfigUrlTemplate = "https://autodiscover.{0}/autodiscover/autodiscover.xml";
        #endregion
    }
}
