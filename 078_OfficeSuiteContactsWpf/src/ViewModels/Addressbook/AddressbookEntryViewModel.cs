/*
 * Represents one bindable address book entry. Email and DisplayName raise change notifications,
 * the account, ids and edit flag are fixed at construction, and IsChecked is a freely settable
 * tick flag. Derived types decide whether the entry can receive email.
 */
using OfficeSuite.Organizer.Common.Data;

using Prism.Mvvm;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Addressbook
{
	public abstract class AddressbookEntryViewModel
		: BindableBase
	{
		private string email;
		private string displayName;
		private bool isChecked = false;

		protected AddressbookEntryViewModel(Account account, ulong folderId, ulong id, string email, string displayName, bool canEdit)
		{
			Email = email;
			Account = account;
			DisplayName = displayName;
			Id = id;
			FolderId = folderId;
			CanEdit = canEdit;
		}

		public string Email
		{
			get
			{
				return email;
			}
			private set
			{
				SetProperty(ref email, value);
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
			private set
			{
				SetProperty(ref displayName, value);
			}
		}

		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				SetProperty(ref isChecked, value);
			}
		}

		public Account Account { get; }

		public ulong Id { get; }

		public ulong FolderId { get; }

		public bool CanEdit { get; }

		internal abstract bool CanReceiveEmail { get; }

		/// <summary>
		/// Copies only Email and DisplayName. The account, ids, CanEdit and the user's IsChecked
		/// tick stay as they were on this instance.
		/// </summary>
		internal void UpdateFrom(AddressbookEntryViewModel other)
		{
			Email = other.Email;
			DisplayName = other.DisplayName;
		}
	}
}
