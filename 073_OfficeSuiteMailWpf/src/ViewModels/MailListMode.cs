/*
 * Whether the mail list shows a folder's contents or search results.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels;

public enum MailListMode
{
    Folder = 0,

    Search = 1
}
