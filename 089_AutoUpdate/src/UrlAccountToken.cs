using MiraLor.BrivoVia;
using System.Threading.Tasks;

namespace AutoUpdate
{
    internal class UrlAccountToken
    {
        /// <summary>
        /// Method to add account token to url
        /// </summary>
        /// <param name="url">Given url</param>
        /// <returns></returns>
        internal static async Task<string> AddAccountToken(string url)
        {
            // A url that already carries "?" gets the code after "&"; any other url gets "/?"
            // plus the code.
            var isUrlWithParams = url.Contains("?");
            // Waits for the sign-in exchange parameters on each call.
            var code = await BrivoVia.Instance.GetExchangeCodeParameters();

            return (isUrlWithParams) ? url + "&" + code : url + "/?" + code;
        }
    }
}
