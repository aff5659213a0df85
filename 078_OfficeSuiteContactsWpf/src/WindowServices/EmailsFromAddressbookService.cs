/*
 * Shows a modal address book dialog limited to entries that can receive email, then turns the
 * entries the user checked into recipients. The dialog view model comes from the injected factory
 * on each call, and its existing filter is wrapped rather than replaced. A declined or closed
 * dialog yields no recipients.
 */
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OfficeSuite.Contacts.Wpf.Windows;
using OfficeSuite.Contacts.Core.Data;

namespace OfficeSuite.Contacts.Wpf.WindowServices
{
	public class EmailsFromAddressbookService : IEmailsFromAddressbookService
	{
		private readonly Func<AddressbookDialogViewModel> addressBookDialogViewModelFactory;

		public EmailsFromAddressbookService(Func<AddressbookDialogViewModel> addressBookDialogViewModelFactory)
		{
			this.addressBookDialogViewModelFactory = addressBookDialogViewModelFactory;
		}

		public IEnumerable<RecipientViewModel> ShowAddressbook()
		{
			var viewModel = this.addressBookDialogViewModelFactory();
			var defaultFilter = viewModel.Entries.Filter;
			// The old filter is captured first, so an entry shows only if it can receive email and
			// also passes that earlier filter.
			viewModel.Entries.Filter = (entry) => ((AddressbookEntryViewModel)entry).CanReceiveEmail && defaultFilter(entry);

			var addressbook = new AddressbookDialogWindow(viewModel, Owner, false);

			var result = addressbook.ShowDialog();
			// The query is lazy, so checked state is read when the caller enumerates it. Group
			// entries become recipients built from account, id and name, and other entries from
			// email and name.
			return
				result ?? false
					? viewModel.Entries.SourceCollection.Cast<AddressbookEntryViewModel>()
						.Where(entry => entry.IsChecked)
						.Select(entry => entry is GroupEntryViewModel
							? new RecipientViewModel(new AccountGroup(entry.Account, entry.Id, entry.DisplayName))
							: new RecipientViewModel(entry.Email, entry.DisplayName))
					: Enumerable.Empty<RecipientViewModel>();
		}

		/// <summary>
		/// The dialog's owner is the one active window, or null when none is active.
		/// </summary>
		private static Window? Owner => Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
	}
}
