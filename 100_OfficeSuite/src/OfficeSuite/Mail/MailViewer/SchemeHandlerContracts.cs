using CefSharp;
using OfficeSuite.Mail.Cef;

namespace OfficeSuite.Mail.MailViewer
{
    /// <summary>
    /// Registers the viewer's schemes (message, static resources, cid) on its browser.
    /// </summary>
    public interface IMailViewerRequestContextManager : IRequestContextManager
    {
    }

    public interface IMailMessageSchemeHandlerFactory : ISchemeHandlerFactory
    {
    }

    public interface IStaticResourceSchemeHandlerFactory : ISchemeHandlerFactory
    {
    }

    public interface ICidResourceSchemeHandlerFactory : ISchemeHandlerFactory
    {
    }
}
