/*
 * Tracks whether the current user has a premium subscription. The flag starts from the user
 * manager's current user. It is updated from the manager's change events, and those events are
 * re-raised to listeners of this view model.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using Prism.Mvvm;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class CurrentUserViewModel : BindableBase
{
    private readonly IUserManager userManager;
    private bool isPremium;

    public event EventHandler<SubscriptionTypeChangedEventArgs> SubscriptionTypeChanged;

    public CurrentUserViewModel(IUserManager userManager)
    {
        this.userManager = userManager;

        IsPremium = userManager.User.SubscriptionType == SubscriptionType.Premium;
        this.userManager.SubscriptionTypeChanged += UserManager_SubscriptionTypeChanged;
        WeakEventManager<IUserManager, SubscriptionTypeChangedEventArgs>.AddHandler(userManager, nameof(userManager.SubscriptionTypeChanged), UserManager_SubscriptionTypeChanged);
    }

    private void UserManager_SubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs e)
    {
        // Only the premium flag is compared, so a switch between two non-premium subscription
        // types changes nothing and is not re-raised.
        bool isPremiumNewValue = e.SubscriptionType == SubscriptionType.Premium;
        if (IsPremium != isPremiumNewValue)
        {
            IsPremium = isPremiumNewValue;
            SubscriptionTypeChanged?.Invoke(this, e);
        }
    }

    public bool IsPremium
    {
        get => isPremium;
        set => SetProperty(ref isPremium, value);
    }
}
