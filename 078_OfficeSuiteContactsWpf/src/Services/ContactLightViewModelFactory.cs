/*
 * Wraps contact summary data in a new view model on every call, keeping no state.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ViewModels;

namespace OfficeSuite.Contacts.Wpf.Services;

public class ContactLightViewModelFactory
{
    public ContactLightViewModel Create(ContactMinData contactLight)
    {
        return new ContactLightViewModel(contactLight);
    }
}
