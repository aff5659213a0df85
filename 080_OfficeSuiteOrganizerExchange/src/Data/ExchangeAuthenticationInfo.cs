/*
 * Authentication details for an Exchange account. Authentication is always required, and both the
 * user name and the password are read from the incoming-server credentials.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Exchange.Data;

internal class ExchangeAuthenticationInfo : AuthenticationInfo
{
    /// <summary>
    /// Kept here as well as passed to the base, because the UserName and Password overrides below
    /// read from it.
    /// </summary>
    private readonly IAccountCredentials accountCredentials;

    public ExchangeAuthenticationInfo(ILogger logger, IAccountSettingsService accountSettingsService, IAccountCredentials accountCredentials, IAccessToken accessTokenSource) : base(accountSettingsService, accessTokenSource, accountCredentials)
    {
        this.accountCredentials = accountCredentials;
    }

    public override bool RequiresAuthentication => true;

    public override string UserName
    {
        get
        {
            return accountCredentials.IncomingUsername;
        }
    }

    public override string Password
    {
        get
        {
            return accountCredentials.IncomingPassword;
        }
    }
}
