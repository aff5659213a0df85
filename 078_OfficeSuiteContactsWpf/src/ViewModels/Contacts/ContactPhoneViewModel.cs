/*
 * Holds one telephone number with its purpose label; the number can be set, but the purpose is
 * fixed at construction.
 */
namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

public class ContactPhoneViewModel
{
    public ContactPhoneViewModel()
    {
    }

    public ContactPhoneViewModel(string? telephone, string? purpose)
    {
        Telephone = telephone;
        Purpose = purpose;
    }

    public string?  Telephone { get; set; }
    public string? Purpose { get; }
}
