/*
 * Builds the context-menu view model for the signature editor control. The owner must be a
 * SignatureEditor whose Context is a SignatureEditorContext, or ArgumentException is thrown; the
 * context is only type-checked. The result is a plain BrowserContextMenuViewModel with the Default
 * layout, the Editor browser type and the given parameters, the same shape the mail editor factory
 * returns.
 */
namespace OfficeSuite.Mail.Wpf.Controls.Browser
{
    using OfficeSuite.Mail.Cef;
    using OfficeSuite.Mail.SignatureEditor;
    using OfficeSuite.Organizer.Wpf.Controls.Browser;
    using System;
    using System.Windows;

    public class SignatureEditorContextMenuViewModelFactory : IBrowserContextMenuViewModelFactory
    {
        public BrowserContextMenuViewModel CreateViewModel(FrameworkElement owner, ContextMenuParams contextMenuParams)
        {
            if (!(owner is SignatureEditor signatureControl))
            {
                throw new ArgumentException("Parameter owner was expected to be of type SignatureEditor");
            }

            if (!(signatureControl.Context is SignatureEditorContext))
            {
                throw new ArgumentException("Property Context was expected to be of type SignatureEditorContext");
            }

            var result = new BrowserContextMenuViewModel
            {
                BrowserLayoutType = BrowserLayoutType.Default,
                BrowserType = BrowserType.Editor,
                Params = contextMenuParams
            };
            
            return result;
        }
    }
}
