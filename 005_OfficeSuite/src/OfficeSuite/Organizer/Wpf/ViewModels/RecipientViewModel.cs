/*
 * View model for one recipient, which is either an e-mail address or a group reference as given by
 * the flags in RecipientType. Constructors fill in identity, name and address and then build
 * MailMessageAddress once: a plain address for e-mail recipients, or a group reference for groups
 * that have both an account and an id. The Name and Address setters mark HasChanges and notify
 * bindings. DisplayName and IsValid derive their values from the type flags.
 */
using System;
using System.Text.RegularExpressions;
using QuareFen;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Services;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class RecipientViewModel : BindableBase, IEmailAddressViewModel
{
    public RecipientViewModel()
    {
    }

    /// <summary>
    /// Name and Address are copied through their setters, so the e-mail address guard applies and
    /// HasChanges is true afterwards whenever the copied values are non-null.
    /// </summary>
    public RecipientViewModel(RecipientViewModel copy)
    {
        Account = copy.Account;
        RecipientType = copy.RecipientType;
        Id = copy.Id;
        Name = copy.Name;
        Address = copy.Address;

        InitializeMailMessageAddress();
    }

    public RecipientViewModel(AccountRecipient accountRecipient)
    {
        Account = accountRecipient.Account;
        RecipientType = accountRecipient.RecipientType;
        Id = accountRecipient.Id;
        Name = accountRecipient.DisplayName;
        Address = accountRecipient.Email;

        InitializeMailMessageAddress();
    }

    public HighlightMatches Matches
    {
        get => matches;
        set => SetProperty(ref matches, value);
    }

    /// <summary>
    /// Writes the field directly, bypassing the setter, so HasChanges stays false, no change event
    /// fires and Name stays null.
    /// </summary>
    public RecipientViewModel(string address)
    {
        Guard.Against<ArgumentNullException>(string.IsNullOrEmpty(address),
            "address cannot be empty string or null");

        this.address = address;

        InitializeMailMessageAddress();
    }

    public RecipientViewModel(string address, string displayName)
    {
        Guard.Against<ArgumentNullException>(string.IsNullOrEmpty(address),
            "address cannot be empty string or null");

        this.address = address;
        Name = displayName;

        InitializeMailMessageAddress();
    }

    /// <summary>
    /// Address goes to the field without the empty-address guard, while Name goes through its
    /// setter and sets HasChanges when it is non-null.
    /// </summary>
    public RecipientViewModel(ulong? id, Account account, string name, string address)
    {
        Name = name;
        this.address = address;
        Id = id;
        Account = account;

        InitializeMailMessageAddress();
    }

    /// <summary>
    /// Group recipients get no address; their MailMessageAddress is a group reference built from
    /// Account and Id.
    /// </summary>
    public RecipientViewModel(IAccountGroup accountGroup)
    {
        Guard.ArgumentIsNotNull(accountGroup, nameof(accountGroup));

        Name = accountGroup.Name;
        Account = accountGroup.Account;
        Id = accountGroup.Id;
        RecipientType = RecipientType.Group;
        InitializeMailMessageAddress();
    }

    public ulong? Id
    {
        get;
        set;
    }

    public Account Account
    {
        get;
        set;
    }

    public string Address
    {
        get => address;
        set
        {
            // Only e-mail recipients reject a null or empty address; groups may clear it.
            if (RecipientType.HasFlag(RecipientType.Email))
            {
                Guard.Against<ArgumentNullException>(string.IsNullOrEmpty(value),
                    "address cannot be empty string or null");
            }

            if (!string.Equals(address, value))
            {
                address = value;
                // IsValid depends on Address, so it is re-announced together with HasChanges.
                HasChanges = true;

                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged(nameof(HasChanges));
            }
        }
    }

    public string Name
    {
        get => name;
        set
        {
            if (!string.Equals(name, value))
            {
                name = value;
                RaisePropertyChanged();
                HasChanges = true;
                RaisePropertyChanged(nameof(HasChanges));
            }
        }
    }

    /// <summary>
    /// For e-mail, a name N that is set and differs from address A (ignoring case) gives "N
    /// &lt;A&gt;"; otherwise the result is just A. For a group, it is the name. For any other type,
    /// it is the address.
    /// </summary>
    public string DisplayName
    {
        get
        {
            string displayName = Address;
            if (RecipientType.HasFlag(RecipientType.Email))
            {
                if (!string.IsNullOrEmpty(Name) &&
                    !string.Equals(Name, Address, StringComparison.InvariantCultureIgnoreCase))
                {
                    displayName = $"{Name} <{Address}>";
                }
            }
            else if (RecipientType.HasFlag(RecipientType.Group))
            {
                displayName = Name;
            }

            return displayName;
        }
    }

    /// <summary>
    /// False for any type that has neither the Email nor the Group flag.
    /// </summary>
    public bool IsValid
    {
        get
        {
            bool isValid = false;
            if (RecipientType.HasFlag(RecipientType.Email))
            {
                isValid = MailValidation.IsValidEmailAddress(Address);
            }
            else if (RecipientType.HasFlag(RecipientType.Group))
            {
                isValid = !string.IsNullOrEmpty(Name);
            }

            return isValid;
        }
    }

    public bool HasChanges
    {
        get;
        private set;
    }

    /// <summary>
    /// True for every type except exactly Group.
    /// </summary>
    public bool CanBeIgnored => RecipientType != RecipientType.Group;

    /// <summary>
    /// Resets only the flag; no change notification is raised.
    /// </summary>
    public void ClearHasChanges()
    {
        HasChanges = false;
    }

    public MailMessageAddress MailMessageAddress { get; private set; }

    /// <summary>
    /// Email unless a constructor assigns another type; nothing else sets it.
    /// </summary>
    public RecipientType RecipientType { get; } = RecipientType.Email;

    /// <summary>
    /// Must run once per instance: a second call throws InvalidOperationException. A group without
    /// Account or Id leaves MailMessageAddress null. The object is built from Address and Name as
    /// they are at this point, and later setter calls do not rebuild it.
    /// </summary>
    private void InitializeMailMessageAddress()
    {
        if (MailMessageAddress is null)
        {
            if (RecipientType.HasFlag(RecipientType.Email))
            {
                MailMessageAddress = new MailMessageAddress(Address, Name);
            }
            else if (RecipientType.HasFlag(RecipientType.Group))
            {
                if (Account != null)
                {
                    if (Id != null)
                    {
                        MailMessageAddress = new MailMessageAddressGroupReference(Account, Id.Value, Name);
                    }
                }
            }
        }
        else
        {
            throw new InvalidOperationException();
        }
    }

    private string address;
    private string name;
    private HighlightMatches matches;
}
