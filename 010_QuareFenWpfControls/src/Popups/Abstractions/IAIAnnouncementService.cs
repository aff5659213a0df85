/*
 * Event for AI element clicks and analytics for the promo flyout trigger.
 */
using System;

namespace QuareFen.Wpf.Controls.Popups.Abstractions
{
    public interface IAIAnnouncementSettingsService
    {
        event EventHandler AIElementClicked;
    }

    public interface IAIAnnouncementPopupAnalytics
    {
        void TrackAIPromoFlyoutShown(string triggeredBy);
    }
}
