/*
 * Contract that builds a help center URL from a domain and an exchange-code parameters string.
 */
namespace MiraLor.OfficeSuiteUrl;

public interface IHelpCenterUrlBuilder
{
    string BuildHelpCenterUrl(string domain, string exchangeCodeParameters);
}
