/*
 * Serializable snapshot of a tree view model with a list of child snapshots, used as the copied
 * source in paste data.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
	[Serializable]
	public class ContactsViewModelData
	{
		public List<ContactsViewModelData> Children { get; set; } = new List<ContactsViewModelData>();

		public ContactsViewModelData()
		{
		}

		/// <summary>
		/// Takes the given parent id rather than reading one from the view model.
		/// IsCurrentPrincipal and PrincipalRoot are left at their defaults.
		/// </summary>
		public ContactsViewModelData(ContactsAccountItemViewModel viewModel, ulong parentViewModelId)
		{
			IsChecked = viewModel.IsChecked;
			FolderName = viewModel?.Name;
			AccountGuid = viewModel.Account?.Account?.Guid;

			CanHaveChildren = viewModel.CanHaveChildren;
			ParentFolderId = parentViewModelId;
			FolderId = viewModel.Id;

			// Stores the runtime type, so subclasses can be told apart.
			ViewModelType = viewModel.GetType();
		}

		public bool? IsChecked { get; set; }
		public string AccountGuid { get; set; }
		public string FolderName { get; set; }
		public bool IsCurrentPrincipal { get; set; }
		public string PrincipalRoot { get; set; }
		public ulong FolderId { get; set; }
		public Type ViewModelType { get; set; }
		public bool CanHaveChildren { get; set; }
		public ulong? ParentFolderId { get; set; }
	}
}
