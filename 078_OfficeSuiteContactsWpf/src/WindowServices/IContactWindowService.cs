using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.WindowServices
{
    /// <summary>
    /// Opens the contact window: on a stored contact, or on a new one in the first folder that takes it, in an
    /// account's default folder with an e-mail address, or in a given folder.
    /// </summary>
    public interface IContactWindowService
    {
        void ShowEditorWindow(ulong contactId, Account account);

        void ShowCreatorWindow();

        void ShowCreatorWindow(Account account, string email, string displayName);

        void ShowCreatorWindow(ulong folderId, Account account);
    }
}
