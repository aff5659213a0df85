/*
 * Builds, asynchronously, the view model for a popup about one address from its display name and
 * account.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IMailAddressPopupService
    {
        Task<IMailAddressPopupViewModel> GetMailAddressPopupViewModel(string email, string displayName, Account account);        
    }
}
