/*
 * Gives each new callout from the inherited factory one closing handler, chosen by the popup's
 * open/close mode. Close-on-action callouts listen to the view model's Closed event; all others
 * listen to the pending popup service's PopupClosed event. Each handler only unsubscribes itself
 * when it fires.
 */
using System;
using QuareFen.Wpf.Controls.Behaviors;
using QuareFen.Wpf.Controls.Callouts;

namespace MiraLor.Behaviors
{
    public class AnalyticsInfoCalloutBehavior : InfoCalloutBehavior
    {
        protected override CalloutViewModel CreateCalloutViewModel()
        {
            // Detaches the handlers left from the previous callout before building a new one, so
            // recreating the callout does not stack duplicate subscriptions on the service.
            if (CalloutViewModel != null)
            {
                CalloutViewModel.Closed -= ViewModel_Closed;
                pendingPopupService.PopupClosed -= InfoCalloutService_PopupClosed;
            }

            CalloutViewModel calloutViewModel = base.CreateCalloutViewModel();

            if (PopupOpenClose == QuareFen.Wpf.Controls.Popups.PopupOpenClose.CloseOnAction)
            {
                calloutViewModel.Closed += ViewModel_Closed;
            }
            else
            {
                pendingPopupService.PopupClosed += InfoCalloutService_PopupClosed;
            }

            return calloutViewModel;
        }

        private void ViewModel_Closed(object sender, EventArgs a)
        {
            CalloutViewModel.Closed -= ViewModel_Closed;
        }

        private void InfoCalloutService_PopupClosed(object sender, CalloutPopupClosedEventArgs e)
        {
            pendingPopupService.PopupClosed -= InfoCalloutService_PopupClosed;
        }
    }
}
