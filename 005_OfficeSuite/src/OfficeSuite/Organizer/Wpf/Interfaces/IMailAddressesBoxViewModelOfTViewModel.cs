/*
 * Generic twin of IMailAddressesBoxViewModel, with TViewModel limited to RecipientViewModel; it
 * does not derive from the non-generic interface.
 */
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface IMailAddressesBoxViewModel<TViewModel> where TViewModel : RecipientViewModel
{
    TViewModel GetRecipientViewModel(IEmailAddress emailAddress);

    Task<IEnumerable<TViewModel>> ExpandGroupAsync(TViewModel recipientGroup);
}
