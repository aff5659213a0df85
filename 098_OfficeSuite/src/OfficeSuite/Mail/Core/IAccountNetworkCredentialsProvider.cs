using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// The credentials that an account's incoming or outgoing connection signs in with.
    /// </summary>
    public interface IAccountNetworkCredentialsProvider
    {
        bool IsOauth { get; }

        MailNetworkCredential GetNetworkCredentials(MailConnectionDirection direction);
    }
}
