using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Groups {
	/// <summary>
	/// Group contact encapsulating UI state.
	/// </summary>
	public class GroupContactViewModel : BindableBase, IGroupContactViewModel {
		private readonly GroupContact groupContact;
		private string email;
		private string name;
		private string organization;
		private string jobTitle;
		private ulong folderId;

		/// <summary>
		/// Group contact control UI state encapsulation constructor.
		/// </summary>
		public GroupContactViewModel(GroupContact groupContact) {
			// The entity is kept so GetGroupContact can write edits back onto the same instance.
			this.groupContact = groupContact;
			ContactId = groupContact.ContactId;
			ContactAccountId = groupContact.ContactAccountId;
			Email = groupContact.ContactEmail;
			Name = groupContact.ContactDisplayName;
			Id = groupContact.Id;
			Organization = groupContact.ContactOrganization;
			JobTitle = groupContact.ContactTitle;
			// Uses 0 when the linked contact is not loaded or no longer exists.
			FolderId = groupContact.Contact?.FolderId ?? 0;
		}

		/// <summary>
		/// Identifier of the group contact entity.
		/// </summary>
		public ulong Id { get; set; }

		/// <summary>
		/// Identifier of the contact entity.
		/// </summary>
		public ulong? ContactId { get; set; }

		/// <summary>
		/// Identifier of the account for the contact entity.
		/// </summary>
		public int? ContactAccountId { get; set; }

		/// <summary>
		/// Email of the group contact, based on the underlying entity.
		/// </summary>
		public string Email {
			get => email;
			set => SetProperty(ref email, value);
		}

		/// <summary>
		/// Display name of the group contact, based on the underlying entity.
		/// </summary>
		public string Name {
			get => name;
			set => SetProperty(ref name, value);
		}

		/// <summary>
		/// Organization of the group contact, based on the underlying entity.
		/// </summary>
		public string Organization {
			get => organization;
			set => SetProperty(ref organization, value);
		}

		/// <summary>
		/// Job title of the group contact, based on the underlying entity.
		/// </summary>
		public string JobTitle {
			get => jobTitle;
			set => SetProperty(ref jobTitle, value);
		}

		/// <summary>
		/// Identifier of the group contact folder.
		/// </summary>
		public ulong FolderId {
			get => folderId;
			set => SetProperty(ref folderId, value);
		}

		#region IComparable
		/// <summary>
		/// Compares group contact entities.
		/// </summary>
		public int CompareTo(IGroupContactViewModel? other) {
			// Same reference compares equal first, so an item compared with itself returns 0
			// without reading names.
			if (this == other) {
				return 0;
			}

			// Null sorts before any member.
			if (other is null) {
				return 1;
			}

			var nameComparison = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
			if (nameComparison is not 0) {
				return nameComparison;
			}

			// Members with the same name, ignoring case, are ordered by email, so the sort is
			// stable across reloads.
			return string.Compare(Email, other.Email, StringComparison.OrdinalIgnoreCase);
		}
		#endregion


		#region IEmailAddress
		/// <summary>
		/// Email address.
		/// </summary>

		public string Address {
			// Reads the backing field of Email; setting is refused, so the address changes only
			// through Email.
			get { return email; }
			set { throw new NotSupportedException(); }
		}
		#endregion

		/// <summary>
		/// Returns the group contact database entity, after the view model data being updated.
		/// </summary>
		public GroupContact GetGroupContact() {
			// Copies every editable value onto the stored entity and returns that same instance,
			// so callers see and save these changes.
			groupContact.ContactId = ContactId;
			groupContact.ContactAccountId = ContactAccountId;
			groupContact.ContactEmail = Email;
			groupContact.ContactDisplayName = Name;
			groupContact.ContactOrganization = Organization;
			groupContact.ContactTitle = JobTitle;

			return groupContact;
		}
	}
}
