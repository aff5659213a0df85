namespace OfficeSuite.Contacts.Wpf.Enums;

/// <summary>
/// What the contacts list shows: the checked folders or a search's results.
/// </summary>
public enum ContactsListMode
{
    Folder,
    Search
}

/// <summary>
/// What is selected in the contacts list.
/// </summary>
public enum ContactsListSelectionType
{
    None,
    Contact,
    Group,
    MultiSelection
}
