using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.WindowServices
{
    /// <summary>
    /// Opens the group window: on a stored group, or on a new one in the default account's default
    /// folder or in a given folder.
    /// </summary>
    public interface IGroupWindowService
    {
        void ShowEditorWindow(ulong groupId, Account account);

        void ShowCreatorWindow();

        void ShowCreatorWindow(ulong folderId, Account account);
    }
}
