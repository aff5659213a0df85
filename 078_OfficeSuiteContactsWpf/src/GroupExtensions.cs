/*
 * Copies a group view model onto a Group entity. Folder, name and notes are overwritten, and the
 * membership list is cleared and rebuilt from GetGroupContact, one entry per view model contact,
 * in order.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ViewModels.Groups;

namespace OfficeSuite.Contacts.Wpf;

public static class GroupExtensions
{
    public static void CopyTo(this IGroupViewModel viewModel, Group group)
    {
        group.FolderId = viewModel.Folder.FolderId;
        group.Name = viewModel.Name;
        group.Notes = viewModel.Notes;

        // Contacts
        group.GroupContacts.Clear();

        foreach (var vmContact in viewModel.Contacts)
        {
            var groupContact = vmContact.GetGroupContact();
            group.GroupContacts.Add(groupContact);
        }
    }
}
