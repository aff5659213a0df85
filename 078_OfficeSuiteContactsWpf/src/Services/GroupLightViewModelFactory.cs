/*
 * Builds a fresh group view model from group summary data on each call; it keeps no state.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ViewModels;

namespace OfficeSuite.Contacts.Wpf.Services;

public class GroupLightViewModelFactory
{
    public GroupLightViewModel Create(GroupMinData contactLight)
    {
        return new GroupLightViewModel(contactLight);
    }
}
