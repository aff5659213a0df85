using System.Collections.ObjectModel;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Groups;

/// <summary>
/// A contact group as its editor (GroupViewModel) and its details view (GroupDetailsViewModel)
/// show it: what the group's snapshot and the copy back to the stored group read.
/// </summary>
public interface IGroupViewModel
{
    FolderViewModel Folder { get; }

    string Name { get; }

    string Notes { get; }

    ObservableCollection<IGroupContactViewModel> Contacts { get; }
}
