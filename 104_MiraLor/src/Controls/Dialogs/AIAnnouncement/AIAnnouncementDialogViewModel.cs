/*
 * View model for the AI announcement dialog. On opening it records the dialog as shown, keeps the
 * trigger source and reports the showing to analytics. The Try now command reports the click with
 * that same trigger, publishes an event other parts can react to, and asks the dialog to close.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Prism.Events;
using System.Windows.Input;
using QuareFen.Wpf.PubSubEvents;

namespace MiraLor.Controls.Dialogs.AIAnnouncement;

public class AIAnnouncementDialogViewModel : DialogAware
{
    private readonly IEventAggregator eventAggregator;
    private readonly AIAnnouncementDialogPermissionChecker aIAnnouncementDialogPermission;
    private readonly IGA4Analytics analytics;
    private string userTrigger;

    public AIAnnouncementDialogViewModel(IEventAggregator eventAggregator, AIAnnouncementDialogPermissionChecker aIAnnouncementDialogPermission, IGA4Analytics analytics)
    {
        this.eventAggregator = eventAggregator;
        this.aIAnnouncementDialogPermission = aIAnnouncementDialogPermission;
        this.analytics = analytics;
        TryNowCommand = new DelegateCommand(TryNow);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // Marked before the parameter check, so the dialog counts as shown even when no
        // announcement parameters are passed.
        aIAnnouncementDialogPermission.MarkAsDisplayed();

        if (parameters is AIAnnouncementDialogParameters aIAnnouncementDialogParameters)
        {
            userTrigger = aIAnnouncementDialogParameters.UserTrigger;
            analytics.TrackAIPromoFreeShown(userTrigger);
        }
    }

    public ICommand TryNowCommand { get; }

    private void TryNow()
    {
        // userTrigger is still null here if the dialog opened without announcement parameters.
        analytics.TrackAIPromoFreeClicked(userTrigger);
        eventAggregator.GetEvent<AIFreeDialogActionTakenEvent>().Publish();
        RaiseRequestClose(null);
    }
}
