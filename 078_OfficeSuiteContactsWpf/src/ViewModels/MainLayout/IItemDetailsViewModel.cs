namespace OfficeSuite.Contacts.Wpf.ViewModels.MainLayout;

/// <summary>
/// What the details pane shows for the selected list item: a contact's or a group's details.
/// </summary>
public interface IItemDetailsViewModel
{
}
