/*
 * Wraps one GroupMinData record as a bindable view model. The constructor copies the id, name,
 * contact count, folder and account, then builds an AccountItem from the account and the id. Id,
 * DisplayName, FolderId and ContactsCount raise change notifications through SetProperty. Account
 * and AccountItem are plain auto-properties.
 */
using Prism.Mvvm;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Contacts.Wpf.ViewModels;

public class GroupLightViewModel : BindableBase, IHasAccount, IHasAccountItem
{
    private ulong id;
    private string displayName;
    private ulong folderId;
    private ulong contactsCount;

    public GroupLightViewModel(GroupMinData item)
    {
        Id = item.Id;
        DisplayName = item.DisplayName;
        ContactsCount = item.ContactsCount;
        FolderId = item.FolderId;
        Account = item.Account;
        // AccountItem is built only once, here, so assigning a new Id later does not rebuild it.
        AccountItem = new AccountItem(Account, (int)Id);
    }

    public Account Account { get; set; }

    public AccountItem AccountItem { get; set; }

    public ulong Id
    {
        get => id;
        set => SetProperty(ref id, value);
    }

    public string DisplayName
    {
        get => displayName;
        set => SetProperty(ref displayName, value);
    }

    public ulong FolderId
    {
        get => folderId;
        set => SetProperty(ref folderId, value);
    }

    public ulong ContactsCount
    {
        get => contactsCount;
        set => SetProperty(ref contactsCount, value);
    }
}
