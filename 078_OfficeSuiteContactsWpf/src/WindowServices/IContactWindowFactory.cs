using OfficeSuite.Contacts.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.WindowServices
{
    /// <summary>
    /// Creates the contact and group windows that the window services fill and show; the program's window
    /// manager implements it.
    /// </summary>
    public interface IContactWindowFactory
    {
        ContactWindow CreateContactWindow();

        GroupWindow CreateGroupWindow();
    }
}
