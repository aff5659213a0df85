/*
 * Builds a configuration lookup URL from an email address.
 */
namespace OfficeSuite.Mail.AutoConfiguration.Interfaces;

internal interface IServerConfigurationUrl
{
    string GetUrl(EmailAddress email);
}
