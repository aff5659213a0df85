/*
 * Backs a picker-style address book in which entries are ticked with check boxes instead of being
 * opened. A tri-state master check box mirrors how many entries are ticked. Ticking all, toggling
 * the selection or changing the entry list each ends by calling SetMasterCheckBoxState, so the
 * master box stays consistent.
 */
using System.Linq;

using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Collections;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows.Services;

using Prism.Commands;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Addressbook
{
	public class AddressbookDialogViewModel
		: AddressbookViewModel
	{
		/// <summary>
		/// Holds false when no entry is ticked, true when every entry is ticked, and null when only
		/// some are. It starts at false to match entries that start unticked.
		/// </summary>
		private bool? masterCheckboxState = false;

		public AddressbookDialogViewModel(
			IContactsApplication application,
			IAggregateContactsService contactsService,
			IContactWindowService contactWindowService,
			IGroupWindowService groupWindowService,
			IOrganizerComposeWindowService organizerComposeWindowService,
			ILogger logger)
			: base(application, contactsService, contactWindowService, groupWindowService, organizerComposeWindowService, logger)
		{
			// Adding or removing entries can change the tri-state result without any tick
			// changing. For example, adding one unticked entry to a fully ticked list turns true
			// into null.
			Entries.CollectionChanged +=
				(o, a) =>
				{
					SetMasterCheckBoxState();
				};

			MasterCheckBoxChangedCommand = new DelegateCommand<bool?>(MasterCheckboxChanged);
			CheckSelectedIfNoneCheckedCommand = new DelegateCommand(CheckSelectedIfNoneChecked);
		}

		public DelegateCommand CheckSelectedIfNoneCheckedCommand { get; }

		private void CheckSelectedIfNoneChecked()
		{
			// Reads Entries.SourceCollection rather than enumerating Entries as the other methods
			// do. The selection is ticked only when nothing in that collection is ticked yet.
			bool noneChecked = Entries.SourceCollection.Cast<AddressbookEntryViewModel>().All((entry) => !entry.IsChecked);

			if (noneChecked)
			{
				SelectedEntries.ForEach((entry) => entry.IsChecked = true);
			}
		}

		public DelegateCommand<bool?> MasterCheckBoxChangedCommand { get; }

		/// <summary>
		/// Only true ticks everything; both false and null (indeterminate) clear every entry. The
		/// state is then recomputed from the entries, so a null click ends up as false.
		/// </summary>
		private void MasterCheckboxChanged(bool? newValue)
		{
			if (newValue == true)
			{
				Entries.Cast<AddressbookEntryViewModel>().ForEach((entry) => entry.IsChecked = true);
			}
			else
			{
				Entries.Cast<AddressbookEntryViewModel>().ForEach((entry) => entry.IsChecked = false);
			}

			SetMasterCheckBoxState();
		}

		public bool? MasterCheckboxState
		{
			get
			{
				return masterCheckboxState;
			}
			private set
			{
				SetProperty(ref masterCheckboxState, value);
			}
		}

		/// <summary>
		/// Uses two passes, Any and then All. With 3 entries and 1 ticked, Any is true and All is
		/// false, giving null. An empty list fails Any and gives false.
		/// </summary>
		private void SetMasterCheckBoxState()
		{
			bool checkedEntryFound = Entries.Cast<AddressbookEntryViewModel>().Any((entry) => entry.IsChecked);

			if (!checkedEntryFound)
			{
				MasterCheckboxState = false;
				return;
			}

			bool allChecked = Entries.Cast<AddressbookEntryViewModel>().All((entry) => entry.IsChecked);

			if (allChecked)
			{
				MasterCheckboxState = true;
			}
			else
			{
				MasterCheckboxState = null;
			}
		}

		/// <summary>
		/// Opening toggles ticks instead of opening a contact. If any selected entry is unticked,
		/// every selected entry is ticked; otherwise all selected entries are unticked. For
		/// example, two selected with one ticked become both ticked, and a second open unticks
		/// both.
		/// </summary>
		protected override void OpenEntry()
		{
			bool isUnchecked = SelectedEntries.Any((entry) => !entry.IsChecked);

			if (isUnchecked)
			{
				SelectedEntries.ForEach((entry) => entry.IsChecked = true);
			}
			else
			{
				SelectedEntries.ForEach((entry) => entry.IsChecked = false);
			}

			SetMasterCheckBoxState();
		}

		/// <summary>
		/// Enabled only while at least one entry is selected.
		/// </summary>
		protected override bool CanOpenEntry()
		{
			return SelectedEntries.Count > 0;
		}
	}
}
