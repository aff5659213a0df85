/*
 * Holds endpoint and redirect URI constants for Facebook OAuth. The authorization and token URLs
 * feed FacebookAuthorizationCodeFlow's initializer.
 */
namespace QuareFen.Authorization.FacebookApi
{
    public static class FacebookAuthConsts
    {
        public const string AuthorizationUrl = "https://www.facebook.com/dialog/oauth";
        public const string TokenUrl = "https://graph.facebook.com/v2.3/oauth/access_token";
        public const string InstalledAppRedirectUri = "urn:ietf:wg:oauth:2.0:oob";
        public const string LocalhostRedirectUri = "http://localhost";
}
    }
