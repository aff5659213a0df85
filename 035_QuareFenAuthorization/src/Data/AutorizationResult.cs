/*
 * Holds an authorization code together with the redirect URI it came through, both settable after
 * construction.
 */
namespace QuareFen.Authorization.Data
{
    public class AutorizationResult
    {
        public AutorizationResult(string autorizationCode, string redirectUri)
        {
            AutorizationCode = autorizationCode;
            RedirectUri = redirectUri;
        }

        public string AutorizationCode { get; set; }
        public string RedirectUri { get; set; }
    }
}
