/*
 * Holds one OfficeSuiteUser built on the given application mode. It also listens to ModeChanged
 * itself and turns each premium flip into a SubscriptionTypeChanged event, which it queues on the
 * UI dispatcher.
 */
using QuareFen.Monetization.Premium;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer;
using System;
using MiraLor.AppMode;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class OfficeSuiteUserManager : IUserManager
    {
        private readonly IDispatcher uiDispatcher;
        private IUser user;

        public OfficeSuiteUserManager(IDispatcher uiDispatcher, ApplicationMode applicationMode)
        {
            // The user subscribes to ModeChanged before the manager does, so the user's handler is
            // attached first.
            this.user = new OfficeSuiteUser(applicationMode);
            applicationMode.ModeChanged += PremiumStateChanged;
            this.uiDispatcher = uiDispatcher;
        }

        public IUser User { get => user; private set => user = value; }

        public event EventHandler<SubscriptionTypeChangedEventArgs> SubscriptionTypeChanged;

        private void PremiumStateChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            if (e.OldMode.IsPremium != e.NewMode.IsPremium)
            {
                // The returned task is not awaited, so subscribers run later on the UI thread.
                uiDispatcher.InvokeAsync(() =>
                {
                    // SubscriptionType is read when the queued action runs, not when the mode
                    // changed. If premium turns on and then off before either event runs, both
                    // events report Free.
                    SubscriptionTypeChanged?.Invoke(this, new SubscriptionTypeChangedEventArgs()
                    {
                        SubscriptionType = User.SubscriptionType
                    });
                });
            }
        }
    }
}
