/*
 * Reports the user's subscription as Premium or Free from the application mode's IsPremium flag.
 * It raises PropertyChanged for SubscriptionType only when a mode change flips that flag, so
 * bindings re-read the value.
 */
using QuareFen.Monetization.Premium;
using OfficeSuite.Organizer.Common.Interfaces;
using System.ComponentModel;
using MiraLor.AppMode;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class OfficeSuiteUser : IUser, INotifyPropertyChanged
    {
        private readonly ApplicationMode applicationMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public OfficeSuiteUser(ApplicationMode applicationMode)
        {
            this.applicationMode = applicationMode;
            applicationMode.ModeChanged += PremiumStateChanged;
        }

        public SubscriptionType SubscriptionType
        {
            get
            {
                // Computed on every read rather than stored, so it always matches the current
                // mode.
                return applicationMode.IsPremium ? SubscriptionType.Premium : SubscriptionType.Free;
            }
        }

        private void PremiumStateChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            // Mode changes that leave premium status the same raise nothing.
            if (e.OldMode.IsPremium != e.NewMode.IsPremium)
            {
                // Raised synchronously inside the ModeChanged handler, with no dispatching.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SubscriptionType)));
            }
        }
    }
}
