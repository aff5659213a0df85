/*
 * Reports the user's subscription tier as PREMIUM or FREE, read fresh from the shared application
 * mode each time, and forwards that mode's change events so bindings on SubscriptionType refresh.
 */
using System.ComponentModel;
using GalreRex.Mail.Common.Interfaces;
using static MiraLor.BrivoVia.BrivoVia;

namespace GalreRex.Mail.Wpf.Core
{
    public class GalreRexUser : IUser, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public GalreRexUser()
        {
            // The handler added here is what lets SubscriptionType, which stores nothing itself,
            // raise change notices when the mode changes.
            Instance.ApplicationMode.PropertyChanged += Instance_PropertyChanged;
        }

        /// <summary>
        /// A trial counts as premium; every other state maps to FREE.
        /// </summary>
        public SubscriptionType SubscriptionType => Instance.ApplicationMode.IsPremiumOrTrial ? SubscriptionType.PREMIUM : SubscriptionType.FREE;

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to IsPremiumOrTrial or IsFree both raise the same SubscriptionType notice,
            // since either can change the tier; other property names are ignored.
            if (e.PropertyName == nameof(Instance.ApplicationMode.IsPremiumOrTrial))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SubscriptionType)));
            }
            else if (e.PropertyName == nameof(Instance.ApplicationMode.IsFree))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SubscriptionType)));
            }
        }
    }
}
