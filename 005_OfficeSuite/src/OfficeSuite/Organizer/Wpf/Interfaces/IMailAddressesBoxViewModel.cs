/*
 * Non-generic recipient box contract: it maps an email address to a RecipientViewModel and
 * asynchronously expands a recipient group into a sequence of recipients.
 */
namespace OfficeSuite.Organizer.Wpf.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Wpf.ViewModels;

    public interface IMailAddressesBoxViewModel
    {
        RecipientViewModel GetRecipientViewModel(IEmailAddress emailAddress);

        Task<IEnumerable<RecipientViewModel>> ExpandGroupAsync(RecipientViewModel recipientGroup);
    }
}
