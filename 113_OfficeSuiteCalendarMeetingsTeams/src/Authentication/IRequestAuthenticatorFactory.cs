/*
 * Contract returning a request authenticator chosen by the given audience URL type.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    internal interface IRequestAuthenticatorFactory
    {
        IAuthenticator GetRequestAuthenticator(AudienceUrlType audienceUrlType);
    }
}
