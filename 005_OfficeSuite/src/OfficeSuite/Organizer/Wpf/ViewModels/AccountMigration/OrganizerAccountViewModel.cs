using System.Net.Mail;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Setup;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

/// <summary>
/// One account of the account migration: its mail account and address, the known calendar and contacts
/// servers of the address's host, and how far its migration has come.
/// </summary>
public class OrganizerAccountViewModel : BindableBase
{
    private readonly IAccountHostDataProvider accountHostDataProvider;
    private OrganizerAccountState state;

    public OrganizerAccountViewModel(Account account, IMailApplication application, IAccountHostDataProvider accountHostDataProvider)
    {
        this.accountHostDataProvider = accountHostDataProvider;
        Account = account;
        MailAccount = application.GetMailAccount(account);
    }

    public Account Account { get; }

    /// <summary>Null when the account has no mail account.</summary>
    public IMailAccount MailAccount { get; }

    public string Email => MailAccount?.MailAddress;

    public AccountHostData HostData => accountHostDataProvider.GetHostDataMatch(Email);

    public ContactsHostData ContactsHostData => accountHostDataProvider.GetContactsHostDataMatch(new MailAddress(Email).Host);

    public OrganizerAccountState State
    {
        get => state;
        set => SetProperty(ref state, value);
    }
}
