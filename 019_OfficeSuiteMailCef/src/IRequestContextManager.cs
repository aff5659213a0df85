/*
 * Resets the scheme handler factories of a CefSharp request context for a browser context.
 */
using CefSharp;

namespace OfficeSuite.Mail.Cef
{
    public interface IRequestContextManager
    {
        void ResetSchemeHandlerFactories(IBrowserContext browserContext, IRequestContext requestContext, object data);
    }
}
