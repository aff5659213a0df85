/*
 * Supplies the calendar-specific values that the shared status bar base asks for: the syncing
 * state, the calendar accounts, the account type and a bindable item count. It also holds the zoom
 * view model. The class listens for calendar folder synchronization completions, collects bursts
 * of them in 100 ms windows and keeps only the last event of each window. On the captured
 * synchronization context, it then sets LastSyncTime from that account's stored UTC sync time. The
 * subscription goes into the base's subscriptions collection, so it lives as long as that
 * collection keeps it.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
  public class CalendarStatusBarViewModel : StatusBarViewModelBase
  {
    private int itemsCount;

    /// <summary>
    /// Initializes a new instance of the <see cref="CalendarStatusBarViewModel" /> class.
    /// </summary>
    /// <param name="application">Application.</param>
    /// <param name="logger">Logger.</param>
    /// <param name="exceptionHelper">Exception helper.</param>
    /// <param name="zoomViewModel">Zoom control view model.</param>
    /// <param name="alarmsWindowService">Alarms window service.</param>
    /// <param name="activityTracker">The tracker used for tracking activities</param>
    public CalendarStatusBarViewModel(ICalendarApplication application, ILogger logger,
      IExceptionHelper exceptionHelper, CalendarZoomViewModel zoomViewModel,
      IAlarmsWindowService alarmsWindowService, IApplicationActivityTracker activityTracker)
      : base(application, logger, exceptionHelper, alarmsWindowService, activityTracker)
    {
      ZoomViewModel = zoomViewModel;
      // The subscription is made here, so SynchronizationContext.Current of the thread that runs
      // this constructor is where later sync updates are delivered.
      SubscribeForCalendarSynchronizationCompleted(application);
    }

    protected override StatusBarStatus SyncingDataState
    {
      get
      {
        return StatusBarStatus.SyncingEvents;
      }
    }

    public override int ItemsCount
    {
      get
      {
        return this.itemsCount;
      }

      set
      {
        // SetProperty raises the change notification only when the new count differs from the
        // stored one.
        this.SetProperty(ref this.itemsCount, value);
      }
    }

    protected override IEnumerable<Organizer.Core.IAccount> Accounts
    {
      get
      {
        return this.application.GetAccounts<ICalendarAccount>();
      }
    }

    protected override Organizer.Common.Enums.AccountType AccountType
    {
      get
      {
        return Organizer.Common.Enums.AccountType.Calendar;
      }
    }

    private void SubscribeForCalendarSynchronizationCompleted(ICalendarApplication calendarApplication)
    {
      // Buffer emits a list every 100 ms, even an empty one, and the Where step drops the empty
      // lists. For example, three completions inside one window produce a single callback that
      // uses only the third. If two accounts finish in the same window, only the last account's
      // time is applied.
      this.subscriptions.Add(Observable.FromEventPattern<EventHandler<AccountFolderSynchronizationCompletedEventArgs>,
        AccountFolderSynchronizationCompletedEventArgs>(
           h => calendarApplication.CalendarFolderSynchronizationCompleted += h,
           h => calendarApplication.CalendarFolderSynchronizationCompleted -= h)
           .Buffer(TimeSpan.FromMilliseconds(100))
           .Where(items => items.Count > 0)
           .ObserveOn(SynchronizationContext.Current)
           .Subscribe(events =>
           {
             if (events != null && events.Count > 0)
             {
               var evt = events.Last();

               this.CalendarFolderSynchronizationCompleted(evt.Sender, evt.EventArgs);
             }
           }));
    }

    private void CalendarFolderSynchronizationCompleted(object sender, AccountFolderSynchronizationCompletedEventArgs e)
    {
      // If the account is not found or has never synced, LastSyncTime keeps its previous value.
      var account = this.application.GetAccount<ICalendarAccount>(e.Account);
      if (account != null)
      {
        if (account.LastSyncDateUtc.HasValue)
        {
          // The sync time is stored in UTC and converted to local time for display.
          this.LastSyncTime = account.LastSyncDateUtc.Value.ToLocalTime();
        }
      }
    }
  }
}
