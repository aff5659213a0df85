/*
 * Keeps the list of ringing calendar alarms for the alarm window, along with the commands that act
 * on it. AddAlarms wraps each occurrence in an AlarmViewModel built by the injected factory. Each
 * one gets a configuration service carrying the account, the shared AlarmSnooze settings and a
 * removal callback; AddAlarms then picks a selection. UpdateAlarms and RemoveAlarms find entries
 * by account plus component, folder and event identifiers. Changes to the set reach WindowTitle
 * through the CollectionChanged handler attached in the Alarms setter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core.Alarms;
using OfficeSuite.Calendar.Wpf.Collections;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Alarms;
using OfficeSuite.Calendar.Wpf.Services.Alarms;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Alarms
{
	public class AlarmsViewModel : BindableBase
	{
		/// <summary>
		/// Builds an AlarmViewModel from its per-alarm configuration and is called once per added
		/// occurrence.
		/// </summary>
		private readonly Func<IAlarmViewModelConfigurationService, AlarmViewModel> alarmViewModelFactory;

		public AlarmsViewModel(AlarmSnoozeViewModel alarmSnooze, Func<IAlarmViewModelConfigurationService, AlarmViewModel> alarmViewModelFactory)
		{
			AlarmSnooze = alarmSnooze;
			this.alarmViewModelFactory = alarmViewModelFactory;
			// Assigned through the property so its setter hooks CollectionChanged before any alarm
			// is added.
			Alarms = new ObservableAlarmsSet();
			Initialize();
			SnoozeAllCommand = new DelegateCommand(SnoozeAll);
			DismissAllCommand = new DelegateCommand(DismissAll);
		}

		public AlarmSnoozeViewModel AlarmSnooze { get; }
		
		public string WindowTitle
		{
			get
			{
				// With alarms null, both comparisons are false and the no-data title is returned.
				// For example, 3 alarms give "3 " followed by the plural title.
				if (alarms?.Count > 1)
				{
					return $"{alarms.Count} {OfficeStrings.OSM_Calendar_Alarms_Title_Multiple}";
				}
			
				if (alarms?.Count == 1)
				{
					return $"1 {OfficeStrings.OSM_Calendar_Alarms_Title_Single}";
				}

				return OfficeStrings.OSM_Calendar_Alarms_Title_NoData;
			}
		}

		private AlarmViewModel? selectedAlarm;
		public AlarmViewModel? SelectedAlarm
		{
			get => selectedAlarm;

			set => SetProperty(ref selectedAlarm, value);
		}

		private ObservableAlarmsSet alarms;
		public ObservableAlarmsSet Alarms
		{
			get => alarms;
			set
			{
				alarms = value;
				// Each CollectionChanged raised by the set re-notifies WindowTitle.
				alarms.CollectionChanged += AlarmsOnCollectionChanged;
			}
		}

		
		public DelegateCommand SnoozeAllCommand { get; }
		public DelegateCommand DismissAllCommand { get; }
		
		/// <summary>
		/// Removal callback handed to each alarm's configuration; it removes that one entry and
		/// re-raises Alarms so bindings to the property refresh.
		/// </summary>
		public void OnAlarmDimissOrSnoozeCommand(AlarmViewModel alarmViewModel)
		{
			Alarms.Remove(alarmViewModel);
			RaisePropertyChanged("Alarms");
		}
		
		private AlarmViewModel GenerateAlarmViewModel(CalendarAlarmOccurrence alarmOccurrence, Account account)
		{
			// Each alarm gets its own configuration but shares the same AlarmSnooze instance and
			// this view model's removal callback.
			var alarmViewModelConfigurationService = new AlarmViewModelConfigurationService(alarmOccurrence, account, 
				AlarmSnooze, OnAlarmDimissOrSnoozeCommand);
			return alarmViewModelFactory(alarmViewModelConfigurationService);
		}
		
		/// <summary>
		/// Builds all view models first so the selection is chosen only among the newly added ones,
		/// not the whole set.
		/// </summary>
		public void AddAlarms(IReadOnlyList<CalendarAlarmOccurrence> alarmsToAdd, Account account, bool isInitialData)
		{
			var alarmsViewModels = alarmsToAdd.Select(a => GenerateAlarmViewModel(a, account)).ToList();
			Alarms.AddRange(alarmsViewModels);
			// An empty alarmsToAdd yields null here, which clears the current selection.
			SelectedAlarm = GetAlarmForSelection(alarmsViewModels, isInitialData);
		}

		public void UpdateAlarms(IEnumerable<UpdatedCalendarAlarmOccurrence>? updatedCalendarAlarms, Account account)
		{
			if (updatedCalendarAlarms is not null)
			{
				foreach (var updatedCalendarAlarm in updatedCalendarAlarms)
				{
					// Only the first entry matching all four keys is updated, and only its title;
					// updates with no match are ignored. A null sequence does nothing.
					var updatedAlarmViewModel =
						Alarms.FirstOrDefault(a => a.Configuration.Account == account &&
						                           a.ComponentIdentifier == updatedCalendarAlarm.ComponentIdentifier &&
						                           a.FolderId == updatedCalendarAlarm.FolderId &&
						                           a.EventId == updatedCalendarAlarm.EventId);
					if(updatedAlarmViewModel != null) updatedAlarmViewModel.AlarmTitle = updatedCalendarAlarm.EventSummary;
				}
			}
		}

		public void RemoveAlarms(IEnumerable<CalendarAlarmIdentifier>? removedAlarmIdentifiers, Account account)
		{
			if (removedAlarmIdentifiers is not null)
			{
				foreach (var removedAlarmIdentifier in removedAlarmIdentifiers)
				{
					// Each identifier removes at most one entry, the first that matches on account
					// and the three identifiers; unmatched identifiers are skipped.
					var removedAlarmViewModel =
						Alarms.FirstOrDefault(a => a.Configuration.Account == account &&
						                           a.ComponentIdentifier == removedAlarmIdentifier.ComponentIdentifier &&
						                           a.FolderId == removedAlarmIdentifier.FolderId &&
						                           a.EventId == removedAlarmIdentifier.EventId);
					if (removedAlarmViewModel is not null)
					{
						Alarms.Remove(removedAlarmViewModel);
					}
				}
			}
		}
		
		public void RemoveAlarms(Account account)
		{
			// Drops every alarm tied to this account, whatever its identifiers.
			Alarms.RemoveAll(a => a.Configuration.Account == account);
		}

		private void Initialize()
		{
		}
		/// <summary>
		/// Snoozes each alarm in turn, then empties the set in one step and re-raises Alarms.
		/// </summary>
		private void SnoozeAll()
		{
			foreach (AlarmViewModel alarmViewModel in Alarms)
			{
				alarmViewModel.Snooze();
			}
			
			ClearAlarms();
		}

		private void DismissAll()
		{
			foreach (AlarmViewModel alarmViewModel in Alarms)
			{
				alarmViewModel.Dismiss();
			}
			
			ClearAlarms();
		}

		private void ClearAlarms()
		{
			Alarms.Clear();
			RaisePropertyChanged("Alarms");
		}

		private void AlarmsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			RaisePropertyChanged(nameof(this.WindowTitle));
		}
		/// <summary>
		/// Applies the same ordering rule as the initial-data branch below, with no flag.
		/// </summary>
		private AlarmViewModel? GetAlarmForSelection(IReadOnlyList<AlarmViewModel> alarmViewModels)
		{
			var orderedByStartDateAlarmViewModels = alarmViewModels.OrderBy(x => x.EventStartDate);
			var alarmForSelection = orderedByStartDateAlarmViewModels.FirstOrDefault(x => x.IsUpcoming);
			alarmForSelection ??= orderedByStartDateAlarmViewModels.LastOrDefault();
			return alarmForSelection;
		}

		/// <summary>
		/// When the app 1st starts, we want to prioritize the 1st upcoming alarm. 
		/// Otherwise the first of the newly received alarms is selected.
		/// </summary>
		private AlarmViewModel? GetAlarmForSelection(IReadOnlyList<AlarmViewModel> alarmsCollection, bool isInitialData)
		{
			AlarmViewModel? alarmForSelection = null;
			if (isInitialData)
			{
				// Example: starts at 9:00 (not upcoming), 10:00 and 11:00 (both upcoming) select
				// 10:00. If none is upcoming, the latest start, 11:00, is chosen. An empty list
				// gives null.
				var orderedByStartDateAlarmViewModels = alarmsCollection.OrderBy(x => x.EventStartDate);
				alarmForSelection = orderedByStartDateAlarmViewModels.FirstOrDefault(x => x.IsUpcoming);
				alarmForSelection ??= orderedByStartDateAlarmViewModels.LastOrDefault();
				return alarmForSelection;
			}
			
			// Later batches select their first alarm in the order received, not by start date.
			alarmForSelection = alarmsCollection.FirstOrDefault();
			return alarmForSelection;
		}
	}
}
