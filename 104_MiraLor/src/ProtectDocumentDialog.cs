namespace MiraLor
{
    /// <summary>
    /// The password dialog that protects or restricts a document: PasswordBetaDialog with a message
    /// that says what the password will guard.
    /// </summary>
    public class ProtectDocumentDialog : PasswordBetaDialog
    {
        public ProtectDocumentDialog(bool confirmPassword) : base(confirmPassword)
        {
        }

        public string Message
        {
            get => Prompt;
            set => Prompt = value;
        }
    }
}
