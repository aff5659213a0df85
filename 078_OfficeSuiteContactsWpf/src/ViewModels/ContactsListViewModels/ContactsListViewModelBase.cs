/*
 * Forms the shared base for contact list view models. Each derived list supplies its own virtual
 * collection manager for a given sort. The base provides a common sort builder, an empty
 * command-initialization hook, and settable command properties for binding.
 */
using System;

using Prism.Commands;
using Prism.Events;

using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Services;

using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows.Input;
using System.Windows;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Contacts.Wpf.ViewModels.ContactsListViewModels
{
	public abstract class ContactsListViewModelBase
		: ListViewModelBase2
	{
		/// <summary>
		/// Each derived list builds the manager that supplies its virtualized items for the
		/// requested sort direction and type.
		/// </summary>
		public abstract IVirtualCollectionViewManager VirtualItemSourceFactory(SortDirection sortDirection, SortType sortType);

		public ContactsListViewModelBase(
			ILogger logger,
			IApplication application,
			SortDirection sortDirection,
			SortType sortType)
			: base(
				logger, 
				application,
				sortDirection,
				sortType)
		{
		}

		#region Initialization

		/// <summary>
		/// Does nothing here; derived lists call it through base before adding their own setup.
		/// </summary>
		public virtual void InitializeCommands(IVirtualItemsProvider itemsProvider, VirtualItemSelection selection)
		{
		}

		/// <summary>
		/// Accepts only SortType.ContactName; any other sort type throws
		/// ArgumentOutOfRangeException. The sort then orders by contact name and contact group
		/// name, both in the requested direction, and finally by date descending. For example,
		/// Ascending gives name ascending, then group ascending, then newest first.
		/// </summary>
		protected Sort CreateSort(SortDirection sortDirection, SortType sortType)
		{
			OfficeSuite.Organizer.Core.SortPropertyType type;
			if (sortType == SortType.ContactName)
				type = OfficeSuite.Organizer.Core.SortPropertyType.ContactName;
			else
				throw new ArgumentOutOfRangeException(nameof(sortType));

			var sort = new Sort(new[] {
				new SortProperty(type, sortDirection),
				new SortProperty(OfficeSuite.Organizer.Core.SortPropertyType.ContactGroupName, sortDirection),
				new SortProperty(OfficeSuite.Organizer.Core.SortPropertyType.Date, SortDirection.Descending)
			});
			return sort;
		}

		#endregion Initialization

		#region Commands

		/// <summary>
		/// Unlike the other command properties, this setter is protected, so only derived types can
		/// assign it.
		/// </summary>
		public ICommand MoveToJunkCommand { get; protected set; }

		public ICommand MoveToInboxCommand { get; set; }

		public ICommand NotJunkCommand { get; set; }

		public ICommand DeleteAllMailMessagesCommand { get; set; }

		public ICommand DeletePernamentMailMessagesCommand { get; set; }

		public ICommand DeleteMailMessagesCommand { get; set; }

		public ICommand MailMessageSendCommand { get; set; }

		public ICommand ArchiveAllMailMessagesCommand { get; set; }

		public ICommand ArchiveSelectedMailMessagesCommand { get; set; }

		public ICommand MarkAsReadCommand { get; set; }

		public ICommand MarkAsUnreadCommand { get; set; }

		public ICommand MarkAllAsReadCommand { get; set; }

		public ICommand ToggleReadCommand { get; set; }

		public ICommand SetUnsetMailMessageFlagCommand { get; set; }

		public ICommand MarkSelectedMessageAsReadCommand { get; set; }

		#endregion Commands
	}
}
