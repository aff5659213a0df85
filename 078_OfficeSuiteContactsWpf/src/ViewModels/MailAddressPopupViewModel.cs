/*
 * Backs a popup for a single mail address and offers two actions: open a contact window for that
 * address, or start a new mail to it. The constructor fixes all display values and builds the
 * outgoing EmailData ahead of time. An Id of zero means the address has no stored contact, and
 * OpenContactWindow uses that to choose between the creator window and the editor window. Both
 * command handlers log exceptions rather than letting them reach the caller.
 */
using Prism.Mvvm;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Framework;
using Prism.Commands;
using System.Windows.Input;

namespace OfficeSuite.Contacts.Wpf.ViewModels;

public class MailAddressPopupViewModel : BindableBase, IMailAddressPopupViewModel
{
    private readonly IContactWindowService contactWindowService;
    private readonly IOrganizerComposeWindowService composeWindowService;
    private readonly ILogger logger;
    private readonly Account outgoingMailAccount;
    private readonly EmailData outgoingEmailData;

    public MailAddressPopupViewModel(string email, string displayName, Account contactAccount, Account outgoingMailAccount, ulong id, IContactWindowService contactWindowService, IOrganizerComposeWindowService composeWindowService, ILogger logger)
    {
        this.contactWindowService = contactWindowService;
        this.composeWindowService = composeWindowService;
        this.logger = logger;
        Id = id;
        DisplayName = displayName;
        ContactAccount = contactAccount;
        Email = email;
        // Falls back to the address when the display name is null, empty or whitespace, so a name
        // of " " shows the email.
        MailAddressPopupFirstRowDisplayName = !string.IsNullOrWhiteSpace(displayName) ? displayName : email;
        this.outgoingMailAccount = outgoingMailAccount;
        // The recipient list is built once, and every SendMail call passes this same instance to
        // the compose service.
        outgoingEmailData = new EmailData { To = [ new EmailAddress { Address = Email, Name = DisplayName } ] };

        OpenContactWindowCommand = new DelegateCommand(OpenContactWindow);
        SendMailCommand = new DelegateCommand(SendMail);
    }

    /// <summary>
    /// A zero id means there is no existing contact to edit.
    /// </summary>
    public bool IsNew => Id == 0;

    public ulong Id
    {
        get;
    }

    public string MailAddressPopupFirstRowDisplayName
    {
        get;
    }

    public string DisplayName
    {
        get;
    }

    public Account ContactAccount
    {
        get;
    }

    public string Email
    {
        get;

    }

    public ICommand OpenContactWindowCommand { get; }

    private void OpenContactWindow()
    {
        try
        {
            if (IsNew)
            {
                // The creator window is prefilled with the popup's address and name, so the user
                // does not have to type them.
                contactWindowService.ShowCreatorWindow(ContactAccount, Email, DisplayName);
            }
            else
            {
                contactWindowService.ShowEditorWindow(Id, ContactAccount);
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so the command never throws back into the binding.
            logger.LogError(e);
        }
    }

    public ICommand SendMailCommand { get; }

    private void SendMail()
    {
        try
        {
            composeWindowService.ComposeNewMail(outgoingEmailData, outgoingMailAccount);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }
}
