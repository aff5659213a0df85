/*
 * Base view model for win-back banderols that holds a title, a severity, a busy flag and an
 * upgrade message. It also provides an upgrade command whose action each subclass implements.
 */
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.WinBack;
using Prism.Commands;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.ExtendLicenseBanderol;

public abstract class WinbackBanderolViewModelBase : BanderolViewModel
{
    private bool isBusy;
    private string banderolTitle;
    private WinBackSeverity severity;

    protected readonly IGA4Analytics ga4Analytics;

    public ICommand UpgradeCommand { get; }

    public string BanderolTitle
    {
        get => banderolTitle;
        protected set => SetProperty(ref banderolTitle, value);
    }

    public WinBackSeverity Severity
    {
        get => severity;
        protected set => SetProperty(ref severity, value);
    }

    public bool IsBusy
    {
        get => isBusy;
        protected set => SetProperty(ref isBusy, value);
    }

    /// <summary>
    /// Unlike the properties above, this one raises no change notification, so bindings do not see
    /// later changes to it.
    /// </summary>
    public string UpgradeMessage { get; protected set; }

    public WinbackBanderolViewModelBase(IGA4Analytics ga4Analytics)
    {
        this.ga4Analytics = ga4Analytics;

        // The command is disabled while IsBusy is true and re-evaluates whenever IsBusy raises a
        // change. A subclass can set IsBusy around an upgrade to block repeated clicks.
        UpgradeCommand = new DelegateCommand(Upgrade, () => !IsBusy)
            .ObservesProperty(() => IsBusy);
    }

    protected abstract void Upgrade();
}
