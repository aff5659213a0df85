/*
 * Mirrors the online meeting service's authentication state into a bindable property that updates
 * each time the service raises its authentication-changed event.
 */
using OfficeSuite.Calendar.Meetings.Teams;
using ITeamsService = OfficeSuite.Organizer.Core.Services.IOnlineMeetingService;
using Prism.Mvvm;
using System;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
    public class TeamsViewModel : BindableBase
    {
        private readonly ITeamsService teamsService;
        private bool isAuthenticated;

        public TeamsViewModel(ITeamsService teamsService)
        {
            this.teamsService = teamsService;

            // A weak subscription lets the service's event avoid keeping this view model alive;
            // the property stays false until the first event.
            WeakEventManager<ITeamsService, EventArgs>.AddHandler(teamsService, nameof(teamsService.OnAuthenticationChanged), TeamsService_OnAuthenticationChanged);
        }

        public bool IsAuthenticated { get => isAuthenticated; set => SetProperty(ref isAuthenticated, value); }

        private void TeamsService_OnAuthenticationChanged(object sender, EventArgs e)
        {
            // SetProperty notifies bindings only when the value actually changes.
            IsAuthenticated = teamsService.IsAuthenticated;
        }
    }
}
