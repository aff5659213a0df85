/*
 * Base for trial banderols that holds the expiration time and turns it into days remaining through
 * DateTimeCalculator, passing the result to the subclass's UpdateBanderolData. A refresh happens
 * when a subclass calls RefreshBanderolData and on every main window activation. OnClosed
 * unsubscribes from that event. UpgradeCommand runs the upgrader's GoPremiumCommand with a null
 * parameter.
 */
using System;
using System.Windows.Input;
using MiraLor.ApplicationLifetime;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.BrivoVia.Upgrade;

namespace MiraLor.Banderols.UI.StandaloneTrialBanderols;

abstract class StandaloneTrialBanderolViewModelBase : BanderolViewModel
{
    private readonly long expirationTime;
    private readonly IMainWindowActivity mainWindowActivity;
    private readonly IUpgrader upgrader;
    private readonly DateTimeCalculator timeCalculator;
    private string banderolTitle;

    /// <summary>
    /// Does not refresh itself, so each subclass must call RefreshBanderolData once its own fields
    /// are set.
    /// </summary>
    protected StandaloneTrialBanderolViewModelBase(long expirationTime,
        IMainWindowActivity mainWindowActivity,
        IUpgrader upgrader)
    {
        this.expirationTime = expirationTime;
        this.mainWindowActivity = mainWindowActivity;
        this.upgrader = upgrader;
        timeCalculator = new DateTimeCalculator(new QuareFen.DateTimeProvider());
        UpgradeCommand = new DelegateCommand(Upgrade);
        // The event keeps this instance referenced until OnClosed removes the handler.
        mainWindowActivity.Activated += MainWindowActivated;
    }

    public ICommand UpgradeCommand { get; }

    public string BanderolTitle {
        get => banderolTitle;
        protected set => SetProperty(ref banderolTitle, value);
    }

    public override void OnClosed()
    {
        mainWindowActivity.Activated -= MainWindowActivated;
    }

    protected void RefreshBanderolData()
    {
        double daysUntilExpiration = timeCalculator.TotalDaysUntil(expirationTime);
        UpdateBanderolData(daysUntilExpiration);
    }

    private void MainWindowActivated(object sender, EventArgs e)
    {
        RefreshBanderolData();
    }

    private void Upgrade(object obj)
    {
        upgrader.GoPremiumCommand.Execute(null);
    }

    protected abstract void UpdateBanderolData(double daysUntilExpiration);
}
