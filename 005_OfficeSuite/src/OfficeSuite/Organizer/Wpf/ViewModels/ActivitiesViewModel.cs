/*
 * Keeps a bindable list of tracker activities that match one selected activity type, and pops the
 * activities window up the first time a low-server-space activity arrives. The list is filled from
 * the tracker at construction and refilled whenever SelectedActivityType changes. After that, the
 * tracker's added and removed events keep it in step. Clear and type selection go back to the
 * tracker. The view is driven through the two interaction requests.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Core;
using QuareFen.Wpf.InteractionRequest;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class ActivitiesViewModel : BindableBase
{
    public InteractionRequest CloseInteraction { get; } = new();
    public InteractionRequest<OpenActivitiesWindowNotification> ShowActivitiesWindowInteraction { get; } = new();
    public DelegateCommand<ActivityType?> ChangeSelectedActivityTypeCommand { get; set; }
    public DelegateCommand ClearCommand { get; set; }
    public DelegateCommand CloseCommand { get; set; }
    /// <summary>
    /// Warning is the type shown until SetSelectedActivityType or the command picks another one.
    /// </summary>
    private ActivityType selectedActivityType = ActivityType.Warning;
    private ObservableCollection<ActivityViewModel> activities = new();
    private readonly ILogger logger;
    private readonly IApplicationActivityTracker activityTracker;
    /// <summary>
    /// Latches to true after the first low-server-space popup, so later activities of that kind
    /// never reopen the window.
    /// </summary>
    private bool lowServerSpaceWarningShowed;

    public ActivitiesViewModel(ILogger logger, IApplicationActivityTracker activityTracker)
    {
        this.logger = logger;
        this.activityTracker = activityTracker;
        LoadActivities();

        // Subscribing after the initial load means an activity can only reach the list through the
        // load or through this event.
        activityTracker.ActivityAdded += TrackerActivityAdded;
        activityTracker.ActivityRemoved += ActivityTracker_ActivityRemoved;

        ChangeSelectedActivityTypeCommand = new DelegateCommand<ActivityType?>((activityType) =>
        {
            // The command parameter must be non-null because .Value is read directly.
            SelectedActivityType = activityType.Value;
        });

        ClearCommand = new DelegateCommand(() =>
        {
            OnClear();
        });

        CloseCommand = new DelegateCommand(() =>
        {
            OnClose().Forget(logger);
        });
    }

    public ActivityType SelectedActivityType
    {
        get => selectedActivityType;
        set
        {
            // SetProperty returns false when the value is the same, so picking the current type
            // again does not reload the list.
            if (SetProperty(ref selectedActivityType, value))
            {
                Activities.Clear();
                LoadActivities();
            }
        }
    }

    private void TrackerActivityAdded(object sender, ActivityAddedEventArgs e)
    {
        // Activities of other types are not listed, but they are still checked for the popup
        // below.
        if (e.ActivityInfo.Type == SelectedActivityType)
        {
            ActivityViewModel activityViewModel = new ActivityViewModel(e.ActivityInfo);

            Activities.Add(activityViewModel);
        }

        ShowWindowIfNeeded(e.ActivityInfo);
    }

    private void ActivityTracker_ActivityRemoved(object sender, ActivityAddedEventArgs e)
    {
        // Matching relies on ActivityInfo.Equals, so the removed item must compare equal to the
        // one that was wrapped. If nothing matches, nothing is removed.
        ActivityViewModel? activityViewModel = Activities.FirstOrDefault(x => x.Item.Equals(e.ActivityInfo));
        if (activityViewModel != null)
        {
            Activities.Remove(activityViewModel);
        }
    }

    private void ShowWindowIfNeeded(ActivityInfo activityInfo)
    {
        if (!lowServerSpaceWarningShowed && activityInfo.Activity == Activity.LowServerSpace)
        {
            ShowActivitiesWindowInteraction.RaiseAsync(new()).Forget(logger);
            lowServerSpaceWarningShowed = true;
        }
    }

    public ObservableCollection<ActivityViewModel> Activities
    {
        get => activities;
        set => SetProperty(ref activities, value);
    }

    private void OnClear()
    {
        // Only the tracker is cleared here. The visible list empties through the tracker's removal
        // events.
        activityTracker.Clear(SelectedActivityType);
    }

    private Task OnClose()
        => CloseInteraction.RaiseAsync();

    private void LoadActivities()
    {
        foreach (var activity in activityTracker.GetActivities(SelectedActivityType))
        {
            ActivityViewModel activityViewModel = new ActivityViewModel(activity);

            Activities.Add(activityViewModel);
        }
    }

    public void SetSelectedActivityType()
    {
        // Sync takes priority: if any tracked activity has the Sync type, that type is selected,
        // and otherwise Warning is.
        if (activityTracker.GetActivities().Any(x => x.Type == ActivityType.Sync))
        {
            SelectedActivityType = ActivityType.Sync;
            return;
        }
        SelectedActivityType = ActivityType.Warning;
    }
}
