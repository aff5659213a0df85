using CefSharp;
using OfficeSuite.Mail.Cef;

namespace OfficeSuite.Mail.MailEditor;

/// <summary>
/// The mail editor's request context, in the form of the signature editor's: the handlers of a previous message are
/// cleared for each new editor context. The editor's page, its scripts and the resources they ask for are in no part,
/// so no handler is registered for them.
/// </summary>
internal class MailEditorRequestContextManager : IMailEditorRequestContextManager
{
    public void ResetSchemeHandlerFactories(IBrowserContext browserContext, IRequestContext requestContext, object data)
    {
        if (data is MailEditorContext)
        {
            requestContext.ClearSchemeHandlerFactories();
        }
    }
}
