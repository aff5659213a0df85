/*
 * Implementations of `IServerConfigurationUrl` that each build one configuration lookup URL from
 * an `EmailAddress`. Most use only the domain; the ISP and Office 365 variants also embed the full
 * address, which feeds the HTTP-based auto-configuration sources.
 */
using System;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;

namespace OfficeSuite.Mail.AutoConfiguration;

internal abstract class ServerConfigurationUrl : IServerConfigurationUrl
{
    public abstract string GetUrl(EmailAddress email);
}

internal class IspdbConfigurationUrl : ServerConfigurationUrl
{
    private readonly string ispdbUrl = "https://autoconfig.thunderbird.net/v1.1/";

    public override string GetUrl(EmailAddress email)
    {
        // The domain is appended directly after the trailing slash of the base URL, without any
        // escaping.
        return ispdbUrl + email.Domain;
    }
}

internal class IspConfigurationUrl : ServerConfigurationUrl
{
    private readonly string ispConfigUrlTemplate = "http://autoconfig.{0}/mail/config-v1.1.xml?emailaddress={1}";

    public override string GetUrl(EmailAddress email)
    {
        // Placeholder `{0}` takes the domain and `{1}` the full address as produced by `ToString`;
        // the address is inserted into the query string unescaped.
        return string.Format(ispConfigUrlTemplate, email.Domain, email.ToString());
    }
}

internal class CompanyConfigurationUrl : ServerConfigurationUrl
{
    private readonly string companyConfigUrlTemplate = "http://{0}/.well-known/autoconfig/mail/config-v1.1.xml";

    public override string GetUrl(EmailAddress email)
    {
        // Only the domain is used, so every address at the same domain maps to the same URL.
        return string.Format(companyConfigUrlTemplate, email.Domain);
    }
}

internal class ExchangeOffice365ConfigurationUrl : ServerConfigurationUrl
{
    //https://msdn.microsoft.com/en-us/Library/Office/Dn642464.aspx
    private readonly string exchangeOffice365ConfigUrlTemplate =
        "https://outlook.office365.com/autodiscover/autodiscover.json/v1.0/{0}?Protocol=EWS";

    public override string GetUrl(EmailAddress email)
    {
        // The address goes into the URL path, so it is escaped first; for example, the '@' becomes
        // "%40".
        var emailAddress = Uri.EscapeDataString(email.ToString());
        return string.Format(exchangeOffice365ConfigUrlTemplate, emailAddress);
    }
}

internal class ExchangeXmlConfigurationUrl1 : ServerConfigurationUrl
{
    private readonly string exchangeXmlConfigUrlTemplate = "https://{0}/autodiscover/autodiscover.xml";

    public override string GetUrl(EmailAddress email)
    {
        // Only the domain fills the template, so the mailbox part of the address does not affect
        // the result.
        return string.Format(exchangeXmlConfigUrlTemplate, email.Domain);
    }
}
