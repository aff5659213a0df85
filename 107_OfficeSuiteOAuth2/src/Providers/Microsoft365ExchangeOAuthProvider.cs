using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

/// <summary>
/// The Microsoft 365 work or school sign-in for Exchange Web Services, in the Microsoft identity
/// platform's form that Outlook.com's sign-in has; its scope is EWS's.
/// </summary>
class Microsoft365ExchangeOAuthProvider : OutlookHotmailOAuthProvider
{
    internal Microsoft365ExchangeOAuthProvider()
        : base(ServerProviderType.Microsoft365Exchange) { }
}
