/*
 * Wraps a contact summary record as a bindable view-model. The constructor copies each field from
 * the record, and each property setter raises change notification only when the value differs,
 * through SetProperty.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using Prism.Mvvm;

namespace OfficeSuite.Contacts.Wpf.ViewModels;

public class ContactLightViewModel : BindableBase, IHasAccount, IHasAccountItem
{
	private ulong id;

	private ulong folderId;

	private string displayName;

	private string firstName;

	private string lastName;

	private string email;

	public Account Account { get; set; }

	public AccountItem AccountItem { get; set; }

	public ulong Id
	{
		get { return id; }
		set { SetProperty(ref id, value); }
	}

	public ulong FolderId
	{
		get { return folderId; }
		set { SetProperty(ref folderId, value); }
	}

	public string DisplayName
	{
		get { return displayName; }
		set { SetProperty(ref displayName, value); }
	}

	public string FirstName
	{
		get { return firstName; }
		set { SetProperty(ref firstName, value); }
	}

	public string LastName
	{
		get { return lastName; }
		set { SetProperty(ref lastName, value); }
	}

	public string Email
	{
		get { return email; }
		set { SetProperty(ref email, value); }
	}

	/// <summary>
	/// item must not be null. Each value is read once here, so later changes to item do not reach
	/// this view-model.
	/// </summary>
	public ContactLightViewModel(ContactMinData item)
	{
		Id = item.Id;
		DisplayName = item.DisplayName;
		FirstName = item.FirstName;
		LastName = item.LastName;
		Email = item.Email;
		FolderId = item.FolderId;
		Account = item.Account;
		// This runs after Account is assigned so the item pairs that account with the contact's Id
		// narrowed to int.
		AccountItem = new AccountItem(Account, (int)Id);
	}
}
