/*
 * Mirrors the online meeting service's authentication state into a bindable IsAuthenticated
 * property and refreshes it each time the service raises OnAuthenticationChanged. It stays false
 * until the first event.
 */
using OfficeSuite.Organizer.Core.Services;
using System;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
  public class OnlineMeetingViewModel : Prism.Mvvm.BindableBase
  {
    private readonly IOnlineMeetingService onlineMeetingService;
    private bool isAuthenticated;

    public OnlineMeetingViewModel(IOnlineMeetingService onlineMeetingService)
    {
      this.onlineMeetingService = onlineMeetingService;

      // WeakEventManager holds this handler weakly, so the service does not keep the view model
      // alive and no explicit unsubscribe is needed.
      WeakEventManager<IOnlineMeetingService, EventArgs>.AddHandler(source: onlineMeetingService, eventName: nameof(this.onlineMeetingService.OnAuthenticationChanged), handler: this.OnlineMeetingService_OnAuthenticationChanged);
    }

    public bool IsAuthenticated
    {
      get
      {
        return this.isAuthenticated;
      }

      set
      {
        this.SetProperty(ref this.isAuthenticated, value);
      }
    }

    private void OnlineMeetingService_OnAuthenticationChanged(object sender, EventArgs e)
    {
      this.IsAuthenticated = this.onlineMeetingService.IsAuthenticated;
    }
  }
}
