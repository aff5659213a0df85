/*
 * Handles the response to a completion page request. It rebuilds a redirect URL from the request
 * URL, an ampersand and the URL-decoded first POST body element, then passes it to the browser's
 * OnRedirected. If any step fails, it passes an empty string instead.
 */
using System;
using System.Text;

using CefSharp;
using CefSharp.Handler;

using QuareFen.Logging;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class CompletePageResourceHandler : ResourceRequestHandler
    {
        protected override bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, IResponse response)
        {
            try
            {
                // Missing post data or an empty element list throws here, which reaches the catch
                // block.
                string urlParams = System.Web.HttpUtility.UrlDecode(Encoding.UTF8.GetString(
                    request.PostData.Elements[0].Bytes));
                string url = request.Url + "&" + urlParams;
                ((Login.WebLogin.WebRedirectBrowser)chromiumWebBrowser).OnRedirected(url);
            }
            catch (Exception ex)
            {
                Log.WriteError("CompletePageResourceHandler", "Redirect faild with ex: {0}", ex.Message);
                ((Login.WebLogin.WebRedirectBrowser)chromiumWebBrowser).OnRedirected(string.Empty);
            }

            return base.OnResourceResponse(chromiumWebBrowser, browser, frame, request, response);
        }
    }
}
