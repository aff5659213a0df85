/*
 * Builds an HTTPS autodiscover XML URL from the domain given at construction; GetUrl ignores the
 * email it receives, so every call on one instance returns the same URL.
 */
namespace OfficeSuite.Mail.AutoConfiguration
{
    internal class ExchangeMxRecordXmlConfigurationUrl : ServerConfigurationUrl
    {
        private readonly string domain;

        public ExchangeMxRecordXmlConfigurationUrl(string domain)
        {
            this.domain = domain;
        }

        public override string GetUrl(EmailAddress email)
        {
            return string.Format(exchangeMxRecordXmlConfigUrlTemplate, domain);
        }

        #region Private Constants

        private readonly string exchangeMxRecordXmlConfigUrlTemplate = "https://{0}/autodiscover/autodiscover.xml";

        #endregion
    }
}
