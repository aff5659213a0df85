/*
 * Keeps a list of activity rows in step with an activity tracker. The constructor fills the list
 * from the tracker's current activities, then subscribes to ActivityAdded so that later activities
 * are appended as they arrive. The left command dismisses everything in the tracker and empties
 * the list. The right command only closes. Both commands signal closing by setting PerformClose,
 * and Cleanup removes the event subscription.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MiraLor.Localization;
using GalreRex.Mail.Core;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Extensions;

namespace GalreRex.Mail.Wpf.ViewModels
{
    public class ActivitiesViewModel : ViewModelBase
    {
        private readonly IApplicationActivityTracker activityTracker;
        private readonly ILocalization localization;

        public RelayCommand LeftButtonCommand { get; set; }
        public RelayCommand RightButtonCommand { get; set; }

        private ObservableCollection<ActivityViewModel> activities = new ObservableCollection<ActivityViewModel>();

        public ActivitiesViewModel(IMessageBroker messageBroker, IApplicationActivityTracker activityTracker,
            ILocalization localization)
        {
            MessengerInstance = messageBroker;
            this.activityTracker = activityTracker;
            this.localization = localization;
            // Existing activities are loaded before the handler is attached, so the list starts
            // from the tracker's snapshot and later arrivals come only through the event.
            LoadActivities();

            activityTracker.ActivityAdded += TrackerActivityAdded;
            LeftButtonCommand = new RelayCommand(OnDismiss);
            RightButtonCommand = new RelayCommand(OnClose);
        }

        private void TrackerActivityAdded(object sender, ActivityAddedEventArgs e)
        {
            Activities.Add(new ActivityViewModel(e.ActivityInfo, localization));
        }

        public ObservableCollection<ActivityViewModel> Activities
        {
            get { return activities; }
            set
            {
                // Unlike PerformClose, this setter raises a notification even when the same
                // collection is assigned again.
                activities = value; RaisePropertyChanged(nameof(Activities));
            }
        }

        private void OnDismiss()
        {
            // The tracker is cleared first, and then the local rows, so that both sides end up
            // empty before the view is asked to close.
            activityTracker.DismissAll();
            Activities.Clear();
            // PerformClose notifies only on a change, and nothing here resets it to false, so a
            // second close request raises no further notification.
            PerformClose = true;
        }

        private void OnClose()
        {
            PerformClose = true;
        }

        private void LoadActivities()
        {
            foreach (var activity in activityTracker.GetActivities())
            {
                var viewModel = new ActivityViewModel(activity, localization);
                Activities.Add(viewModel);
            }
        }

        public override void Cleanup()
        {
            // Detaching the handler keeps the tracker from holding this view model alive and from
            // adding rows after the view is gone.
            activityTracker.ActivityAdded -= TrackerActivityAdded;
            base.Cleanup();
        }

        private bool performClose;
        public bool PerformClose
        {
            get { return performClose; }
            set { if (value != performClose) { performClose = value; RaisePropertyChanged(nameof(PerformClose)); } }
        }
    }
}
