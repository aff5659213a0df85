/*
 * Pairs an authorization code with its redirect URI; AccountType keeps its default value until a
 * caller sets it.
 */
namespace OfficeSuite.BrivoVia.Data
{
    public class ExchangeCodeResult
    {
        public ExchangeCodeResult(string code, string redirectUri)
        {
            Code = code;
            RedirectUri = redirectUri;
        }

        public string Code { get; set; }
        public string RedirectUri { get; set; }
        public LoginType AccountType { get; set; }
    }
}
