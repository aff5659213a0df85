/*
 * Account view model that builds an AccountInfoViewModel at construction. On a later dispatcher
 * pass it fills SubscriptionsAndPurchases with one purchase entry, chosen by whether the
 * application mode is premium. Disposal is guarded so it runs once.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using QuareFen.Monetization.Premium;

namespace MiraLor.Controls.FileMenuWindow.Account.ViewModels;

public class UserViewModel : AccountViewModel
{
    private readonly IApplicationMode applicationMode;

    private bool disposed;

    public UserViewModel(
        IUpdateChannelStore updateChannelStore,
        Func<IBetaChannelViewModel> betaChannelViewModel,
        Action manageAccount,
        IDialogsService dialogsService,
        IApplicationMode applicationMode,
        Func<UserInfo> currentUserFactory) :

        base(betaChannelViewModel)
    {
        this.applicationMode = applicationMode;

        AccountInfoViewModel =
            new AccountInfoViewModel(updateChannelStore, betaChannelViewModel, applicationMode);

        // BeginInvoke defers the work to the UI dispatcher queue, so SubscriptionsAndPurchases
        // stays null until it runs. Bindings learn of it through the property-changed event raised
        // afterwards.
        Application.Current.Dispatcher.BeginInvoke(
            new Action(() => { InitSubscriptionsAndPurchases(manageAccount, dialogsService, currentUserFactory); }));
    }

    public AccountInfoViewModel AccountInfoViewModel { get; private set; }
    public ObservableCollection<PurchaseViewModel> SubscriptionsAndPurchases { get; set; }

    protected override void Dispose(bool disposing)
    {
        // The guard makes repeated Dispose calls no-ops; base cleanup and the child dispose run
        // only when disposing is true.
        if (disposed)
            return;

        if (disposing)
        {
            base.Dispose(disposing);

            this.AccountInfoViewModel.Dispose();
        }

        disposed = true;
    }

    private void InitSubscriptionsAndPurchases(
        Action manageAccount,
        IDialogsService dialogsService,
        Func<UserInfo> currentUserFactory)
    {
        if (applicationMode.IsPremium)
        {
            SubscriptionsAndPurchases = new ObservableCollection<PurchaseViewModel>
            {
                new PremiumPurchaseViewModel(manageAccount, dialogsService, currentUserFactory)
            };
        }
        else
        {
            SubscriptionsAndPurchases = new ObservableCollection<PurchaseViewModel>
            {
                new FreePurchaseViewModel(manageAccount, dialogsService, currentUserFactory)
            };
        }

        // The property setter raises no notification, so this explicit event is what updates views
        // bound before the deferred initialization.
        RaisePropertyChanged("SubscriptionsAndPurchases");
    }
}
