/*
 * A source that feeds a mail list and exposes only its name.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels;

public interface IMailListSource
{
    string Name { get; }
}
