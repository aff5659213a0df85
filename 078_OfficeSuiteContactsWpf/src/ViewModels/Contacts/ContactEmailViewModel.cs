/*
 * Holds one email address with its purpose label; the address can be set, but the purpose is fixed
 * at construction.
 */
namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

public class ContactEmailViewModel
{
    public ContactEmailViewModel()
    {
    }

    public ContactEmailViewModel(string? email, string? purpose)
    {
        Email = email;
        Purpose = purpose;
    }

    public string? Email { get; set; }
    public string? Purpose { get; }
}
