using System.Threading;
using System.Windows.Input;
using MiraLor.Account;
using Prism.Commands;
using QuareFen.BrivoVia;

namespace MiraLor.Banderols.UI.LicenceLimitBanderol;

/// <summary>
/// Shown while the account's licence has no free device slot for this device; its command opens
/// the account's device management.
/// </summary>
public class LicenceLimitBanderolViewModel : BanderolViewModel
{
    private readonly IManageAccount manageAccount;

    public LicenceLimitBanderolViewModel(IManageAccount manageAccount, IBrivoViaService brivoViaService)
    {
        this.manageAccount = manageAccount;
        ManageDevicesCommand = new DelegateCommand(async () => await this.manageAccount.ManageDevices(CancellationToken.None));
    }

    public ICommand ManageDevicesCommand { get; }
}
