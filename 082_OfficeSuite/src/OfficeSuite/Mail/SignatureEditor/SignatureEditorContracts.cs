using System;
using OfficeSuite.Mail.Cef;

namespace OfficeSuite.Mail.SignatureEditor
{
    /// <summary>
    /// Registers the signature editor's schemes on its browser.
    /// </summary>
    public interface ISignatureEditorRequestContextManager : IRequestContextManager
    {
    }

    /// <summary>
    /// What the signature editor is opened with: the signature it shows and whether its content may be edited.
    /// </summary>
    public class SignatureEditorContext
    {
        public string Signature { get; set; }

        public bool CanEditContent { get; set; }
    }

    /// <summary>
    /// What the signature screens ask of the editor.
    /// </summary>
    public interface ISignatureEditorInteractions
    {
        void InsertBase64Image(string base64Image);

        void EnableEdit();

        void DisableEdit();

        void TurnCodeViewOff();

        /// <summary>
        /// Null while the content has not changed since it was set or the state was reset.
        /// </summary>
        DateTime? GetLastChangeDate();

        void ResetState();

        void SetSignature(ulong signatureId);
    }
}
