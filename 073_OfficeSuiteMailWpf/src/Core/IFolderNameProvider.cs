/*
 * Looks up, asynchronously, the folder name to show for a mail list item.
 */
using OfficeSuite.Mail.Wpf.ViewModels;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.Core;

public interface IFolderNameProvider
{
    Task<string> GetMailListItemFolderNameAsync(MailListItemViewModel mailListItemViewModel);
}
