/*
 * Hands CEF a fresh static resource handler for each request on the embedded resource scheme.
 */
using CefSharp;
using OfficeSuite.Mail.Cef;
namespace OfficeSuite.Mail.MailViewer;

internal class StaticResourceSchemeHandlerFactory : IStaticResourceSchemeHandlerFactory
{
    public IResourceHandler Create(IBrowser browser,
        IFrame frame,
        string schemeName,
        IRequest request)
    {
        return new MailViewerStaticResourceHandler();
    }
}
