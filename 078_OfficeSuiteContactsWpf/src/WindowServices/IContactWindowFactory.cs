using OfficeSuite.Contacts.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.WindowServices
{
    /// <summary>
    /// Creates the contact, group and address book windows that the window services fill and show; the program's window
    /// manager implements it.
    /// </summary>
    public interface IContactWindowFactory
    {
        ContactWindow CreateContactWindow();

        GroupWindow CreateGroupWindow();

        AddressbookWindow CreateAddressbookWindow();
    }
}
