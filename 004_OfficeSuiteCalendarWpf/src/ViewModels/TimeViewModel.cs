/*
 * Exposes the current hour and today's date as bindable properties, which start from the clock at
 * construction. Hour events refresh CurrentHour. Both minute and date events refresh TodayDate.
 */
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
  public class TimeViewModel : Prism.Mvvm.BindableBase
  {
    private int currentHour = DateTime.Now.Hour;
    private DateTime todayDate = DateTime.Now.Date;

    public TimeViewModel(ITimeChangedService timeChangedService)
    {
      timeChangedService.HourChanged += this.OnHourChanged;
      // Minute events are routed to the private OnDateChanged overload, so they recompute
      // TodayDate, not the hour.
      timeChangedService.MinuteChanged += this.OnDateChanged;

      timeChangedService.DateChanged += this.TimeChangedService_DateChanged;
    }

    private void TimeChangedService_DateChanged(object sender, EventArgs e)
    {
      this.OnDateChanged();
    }

    /// <summary>
    /// Only the DateChanged path goes through this virtual method. The minute-driven refresh calls
    /// the private overload, so an override does not see those refreshes.
    /// </summary>
    protected virtual void OnDateChanged()
    {
      this.TodayDate = DateTime.Now.Date;
    }

    public int CurrentHour
    {
      get
      {
        return currentHour;
      }

      set
      {
        // A notification is raised only when the hour really changes, so repeated events within
        // the same hour stay silent.
        if (value != this.currentHour)
        {
          this.currentHour = value;
          this.RaisePropertyChanged("CurrentHour");
        }
      }
    }

    public DateTime TodayDate
    {
      get
      {
        return this.todayDate;
      }

      set
      {
        if (value != this.todayDate)
        {
          this.todayDate = value;
          this.RaisePropertyChanged("TodayDate");
        }
      }
    }

    private void OnDateChanged(object sender, EventArgs e)
    {
      this.TodayDate = DateTime.Now.Date;
    }

    private void OnHourChanged(object sender, EventArgs e)
    {
      this.CurrentHour = DateTime.Now.Hour;
    }
  }
}
