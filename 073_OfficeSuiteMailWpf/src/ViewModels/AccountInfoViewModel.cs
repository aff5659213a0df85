/*
 * Shows a mail account's storage quota and connection status to a WPF view. The constructor
 * subscribes weakly to the account's online, network and operation status events and computes the
 * status text once. It then starts an async load that shows the cached quota, asks the account to
 * refresh it, and shows it again. Quota values become display text and flags that choose which
 * storage layout the view shows.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Mail.Wpf.ViewModels;

public class AccountInfoViewModel : BindableBase
{
    private ulong? storageSize;
    private ulong? storageLimit;
    private string usedSizeText;
    private string limitSizeText;
    private string statusText;
    private string stateText;

    private readonly Account account;
    private readonly ILogger logger;
    private readonly IApplication application;
    private readonly AccountStatusHelper accountStatusHelper;

    public AccountInfoViewModel(Account account, ILogger logger, IApplication application, AccountStatusHelper accountStatusHelper)
    {
        this.account = account;
        this.logger = logger;
        this.application = application;
        this.accountStatusHelper = accountStatusHelper;

        IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
        if (mailAccount is not null)
        {
            // Weak subscriptions keep the account's events from holding this view model alive. All
            // three events share one handler.
            WeakEventManager<IAccount, EventArgs>.AddHandler(mailAccount, nameof(IAccount.IsOnlineChanged), OnStateChanged);
            WeakEventManager<IAccount, EventArgs>.AddHandler(mailAccount, nameof(IAccount.NetworkStatusChanged), OnStateChanged);
            WeakEventManager<IAccount, EventArgs>.AddHandler(mailAccount, nameof(IAccount.OperationStatusChanged), OnStateChanged);
            StateChangedHandler(mailAccount);
        }

        // The task is passed to Forget with the logger instead of being awaited, so the
        // constructor returns before the quota refresh finishes.
        LoadAccountInfo().Forget(logger);
    }

    private async Task LoadAccountInfo()
    {
        IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
        if (mailAccount is not null)
        {
            // The cached quota is shown right away, then shown again once UpdateQuota completes,
            // so the view updates with the refreshed values.
            LoadAccountInfo(mailAccount);
            await mailAccount.UpdateQuota();
            LoadAccountInfo(mailAccount);
        }
    }

    private void LoadAccountInfo(IMailAccount mailAccount)
    {
        // A null Quota leaves every earlier value and text unchanged.
        if (mailAccount.Quota is not null)
        {
            StorageSize = mailAccount.Quota.StorageSize;
            StorageLimit = mailAccount.Quota.StorageLimit;
            // The value is scaled by 1024 before formatting. For example, a StorageSize of 2048
            // passes 2097152 to the formatter, with 2 as its second argument.
            UsedSizeText = StorageSize is not null ? FileSizeUtils.GetHumanReadableFileSize(StorageSize.Value * 1024, 2) : null;
            LimitSizeText = StorageLimit is not null ? FileSizeUtils.GetHumanReadableFileSize(StorageLimit.Value * 1024, 2) : null;
            // The flags and OfText have no setters and derive from StorageSize and StorageLimit,
            // so their change notices are raised by hand here.
            RaisePropertyChanged(nameof(CanShowUsedSpaceOnly));
            RaisePropertyChanged(nameof(CanShowUsedAndTotalSpace));
            RaisePropertyChanged(nameof(CanNotShowUsedSpace));
            RaisePropertyChanged(nameof(OfText));
        }
    }

    private void OnStateChanged(object sender, EventArgs e)
    {
        IAccount account = sender as IAccount;
        StateChangedHandler(account);
    }

    private void StateChangedHandler(IAccount account)
    {
        // The last-sync status text is recomputed only while syncing data or offline, and
        // otherwise keeps its previous value. The network state text is recomputed on every call.
        if (account.OperationStatus == OperationStatus.SyncingData || !account.IsOnline)
        {
            IMailAccount mailAccount = account as IMailAccount;
            if (mailAccount is not null)
            {
                DateTime? time = mailAccount.LastSyncDateUtc;
                StatusText = accountStatusHelper.CalculateStatus(time);
            }
        }
        StateText = accountStatusHelper.CalculateStatusState(account.NetworkStatus, account.IsOnline);
    }

    public ulong? StorageSize 
    {
        get => storageSize;
        set => SetProperty(ref storageSize, value);
    }

    public ulong? StorageLimit
    {
        get => storageLimit;
        set => SetProperty(ref storageLimit, value);
    }

    public string UsedSizeText
    {
        get => usedSizeText;
        set => SetProperty(ref usedSizeText, value);
    }

    public string LimitSizeText
    {
        get => limitSizeText;
        set => SetProperty(ref limitSizeText, value);
    }

    /// <summary>
    /// Empty when there is no limit, so the connecting word appears only in the used-and-total
    /// layout.
    /// </summary>
    public string OfText
    {
        get
        {
            if (StorageLimit is null)
            {
                return string.Empty;
            }
            return OfficeStrings.OSM_StorageInformationOfText;
        }
    }

    public string UsedText
    {
        get => OfficeStrings.OSM_StorageInformationUsedText;
    }

    /// <summary>
    /// For any pair of values, exactly one of the three flags is true. A null size gives
    /// CanNotShowUsedSpace. A size with no limit gives this flag. A size and a limit give
    /// CanShowUsedAndTotalSpace.
    /// </summary>
    public bool CanShowUsedSpaceOnly
    {
        get
        {
            return StorageSize is not null && StorageLimit is null;
        }
    }

    public bool CanShowUsedAndTotalSpace
    {
        get
        {
            return StorageSize is not null && StorageLimit is not null;
        }
    }

    public bool CanNotShowUsedSpace
    {
        get
        {
            return StorageSize is null;
        }
    }

    public string StatusText
    {
        get => statusText;
        set => SetProperty(ref statusText, value);
    }

    public string StateText
    {
        get => stateText;
        set => SetProperty(ref stateText, value);
    }

    /// <summary>
    /// Fixed localized text for the layout chosen when CanNotShowUsedSpace is true.
    /// </summary>
    public string StorageInformationNotAvailable
    {
        get => OfficeStrings.OSM_StorageInformationNotAvailable;
    }
}
