using CefSharp;
using OfficeSuite.Mail.Cef;

namespace OfficeSuite.Mail.SignatureEditor;

/// <summary>
/// The signature editor's request context: the handlers of a previous signature are cleared for each new context.
/// The editor's page, its scripts and the resources they ask for are in no part, so no handler is registered for them.
/// </summary>
internal class SignatureEditorRequestContextManager : ISignatureEditorRequestContextManager
{
    public void ResetSchemeHandlerFactories(IBrowserContext browserContext, IRequestContext requestContext, object data)
    {
        if (data is SignatureEditorContext)
        {
            requestContext.ClearSchemeHandlerFactories();
        }
    }
}
