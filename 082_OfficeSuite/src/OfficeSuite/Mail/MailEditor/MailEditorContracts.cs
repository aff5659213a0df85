using CefSharp;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.MailEditor
{
    /// <summary>
    /// Registers the editor's schemes (message, static resources, posted images) on its browser.
    /// </summary>
    public interface IMailEditorRequestContextManager : IRequestContextManager
    {
    }

    /// <summary>
    /// Serves the signature of an account for a kind of message.
    /// </summary>
    public interface IAccountSignatureResourceHandler : IResourceHandler
    {
    }

    /// <summary>
    /// Picks the signature text of an account for a kind of message; never null.
    /// </summary>
    public interface ISignatureProvider
    {
        string GetSignature(string accountGuid, AccountSignatureType signatureType);
    }

    /// <summary>
    /// What the compose screen asks of the editor.
    /// </summary>
    public interface IMailEditorInteractions
    {
        void InsertCidImage(string cid);

        /// <summary>
        /// When the content last changed; null while it has not changed since it was loaded.
        /// </summary>
        System.DateTime? GetLastChangeDate();

        /// <summary>
        /// The message is now sent from the account of that id (its signature changes with it).
        /// </summary>
        void NotifyAccountChange(string accountGuid);
    }
}
