/*
 * Shows the tracker's activities as a bindable list and signals closing through the PerformClose
 * flag. Existing activities are copied at construction, and the ActivityAdded subscription then
 * appends new ones; Cleanup removes that subscription so the tracker stops holding this view
 * model.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MiraLor.Localization;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Extensions;

namespace OfficeSuite.Organizer.App.ViewModels
{
	public class ActivitiesViewModel : ViewModelBase
	{
		#region Private Fields

		private readonly IApplicationActivityTracker activityTracker;

		private readonly ILocalization localization;
		

		private ObservableCollection<ActivityViewModel> activities = new ObservableCollection<ActivityViewModel>();

		#endregion

		#region Constructor
		public ActivitiesViewModel(IMessageBroker messageBroker, IApplicationActivityTracker activityTracker, ILocalization localization)
		{
			MessengerInstance = messageBroker;
			this.activityTracker = activityTracker;
			this.localization = localization;

			// Loaded before subscribing, so the list starts with what the tracker already holds
			// and the handler only appends later arrivals.
			LoadActivities();

			activityTracker.ActivityAdded += TrackerActivityAdded;

			LeftButtonCommand = new RelayCommand(OnDismiss);
			RightButtonCommand = new RelayCommand(OnClose);
		}
		#endregion

		#region Private Methods

		void TrackerActivityAdded(object sender, ActivityAddedEventArgs e)
		{
			// Appends to whatever collection Activities holds at that moment, so a collection set
			// through the setter also receives new activities.
			Activities.Add(new ActivityViewModel(e.ActivityInfo, localization));
		}

		#endregion

		#region Public Properties

		public RelayCommand LeftButtonCommand { get; set;}

		public RelayCommand RightButtonCommand { get; set; }

		public ObservableCollection<ActivityViewModel> Activities
		{
			get
			{
				return activities;
			}
			set
			{
				activities = value;
				RaisePropertyChanged("Activities");
			}
		}
		#endregion

		#region Private Methods

		private void OnDismiss()
		{
			// Dismisses in the tracker first, then clears the local copy so the list is empty when
			// the close is requested.
			activityTracker.DismissAll();
			Activities.Clear();
			PerformClose = true;
		}

		private void OnClose()
		{
			PerformClose = true;
		}

		/// <summary>
		/// Loads the activities already known to the tracker.
		/// </summary>
		private void LoadActivities()
		{
			var activitiesInfo = activityTracker.GetActivities();

			foreach (var activityInfo in activitiesInfo)
			{
				var activity = new ActivityViewModel(activityInfo, localization);

				Activities.Add(activity);
			}
		}

		#endregion
		public override void Cleanup()
		{
			activityTracker.ActivityAdded -= TrackerActivityAdded;

			base.Cleanup();
		}

		#region Pesudo-Dependecy Property

		private bool performClose;
		public bool PerformClose
		{
			get
			{
				return performClose;
			}
			set
			{
				// Only a change raises the notification, so once the flag is true, setting true
				// again does nothing observable.
				if (value != performClose)
				{
					performClose = value;
					RaisePropertyChanged("PerformClose");
				}
			}
		}
		#endregion
	}
}
