/*
 * Imports a calendar stream into an account's default calendar folder and, when opening a file,
 * shows editors for what was imported. SaveCalendarFileInternal resolves the calendar account
 * through the lazily created application. Temporary accounts only parse the stream into datasets,
 * while other accounts save it as a calendar. OpenCalendarFile shows an information message when
 * nothing was imported; otherwise it opens editor windows for the first dataset only.
 */
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Core;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Calendar.Wpf.Services
{
	internal class CalendarFileOpener : ICalendarFileOpener
	{
		/// <summary>
		/// Both dependencies are Lazy, so the window factory and the application are created on
		/// first use of Value rather than at construction.
		/// </summary>
		private readonly Lazy<IAppointmentWindowFactoryService> appointmentWindowFactoryServiceLazy;
		private readonly Lazy<ICalendarApplication> applicationLazy;

		public CalendarFileOpener(Lazy<IAppointmentWindowFactoryService> appointmentWindowFactoryServiceLazy, Lazy<ICalendarApplication> applicationLazy)
		{
			this.appointmentWindowFactoryServiceLazy = appointmentWindowFactoryServiceLazy;
			this.applicationLazy = applicationLazy;
		}

		/// <summary>
		/// Throws ArgumentNullException for a null account or stream. It returns an empty list when
		/// the account does not resolve to a calendar account or has no default folder, and in the
		/// second case calendarAccount is still set.
		/// </summary>
		private IEnumerable<EventDataset> SaveCalendarFileInternal(Account account, Stream stream, out ICalendarAccount calendarAccount)
		{
			if (account == null)
			{
				throw new ArgumentNullException(nameof(account));
			}

			if (stream == null)
			{
				throw new ArgumentNullException(nameof(stream));
			}

			List<EventDataset> datasets = new List<EventDataset>();
			calendarAccount = applicationLazy.Value.GetAccount<ICalendarAccount>(account);
			
			if (calendarAccount != null)
			{
				var defaultCalendar = calendarAccount.Folders.GetDefaultFolder();

				if (defaultCalendar != null)
				{
					if (calendarAccount.IsTemp)
					{
						datasets = calendarAccount.Events.GetDatasetFromStream(stream, defaultCalendar).ToList();
					}
					else
					{
						datasets = calendarAccount.Events.SaveStreamAsCalendar(stream, defaultCalendar).ToList();
					}
				}
			}

			return datasets;
		}

		public void SaveCalendarFile(Account account, Stream stream)
		{
			// Discards both the datasets and the resolved account, since only the import side
			// effect is needed here.
			_ = SaveCalendarFileInternal(account, stream, out var _);
		}

		public void OpenCalendarFile(Account account, Stream stream)
		{
			var datasets = SaveCalendarFileInternal(account, stream, out var calendarAccount);

			// An unresolved account and an empty import show the same message box, owned by the
			// application's main window when one exists.
			if (calendarAccount == null || !datasets.Any())
			{
				var dialog = new MessageBoxDialog2()
				{
					Title = OfficeStrings.OSM_Calendar_icserror_title,
					Text = OfficeStrings.OSM_Calendar_icserror_text,
					MessageBoxImage = MessageBoxImage.Information,
					MessageBoxButton = MessageBoxButton.OK,
					Owner = System.Windows.Application.Current?.MainWindow
				};

				dialog.ShowDialog();

				return;
			}

			var dataSet = datasets.FirstOrDefault();

			if (dataSet != null && dataSet.Any())
			{
				// A dataset with a root opens a single series editor with recurrence id 0; without
				// a root, each child occurrence gets its own editor window.
				if (dataSet.HasRoot)
				{
					appointmentWindowFactoryServiceLazy.Value.CreateEditorWindow(calendarAccount.Account, dataSet.ComponentIdentifier,
						dataSet.FolderId, 0, Organizer.Wpf.Models.RecurrencePreference.Recurrence, null).Show(false);
				}
				else
				{
					foreach (var calendarEvent in dataSet.Children)
					{
						appointmentWindowFactoryServiceLazy.Value.CreateEditorWindow(calendarAccount.Account, dataSet.ComponentIdentifier,
							dataSet.FolderId, calendarEvent.RecurrenceId, Organizer.Wpf.Models.RecurrencePreference.Occurrence, null).Show(false);
					}
				}
			}
		}
	}
}
