/*
 * Holds one web address with its purpose label; the address can be set, but the purpose is fixed
 * at construction.
 */
namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

public class ContactUrlViewModel
{
    public ContactUrlViewModel()
    {
    }

    public ContactUrlViewModel(string? url, string? purpose)
    {
        Url = url;
        Purpose = purpose;
    }

    public string?  Url  { get; set; }
    public string?  Purpose { get; }
}
