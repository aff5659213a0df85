/*
 * Exposes the event callout popup, the group header popup and the mini calendar popup instances.
 */
using QuareFen.Wpf.Controls.Popups;

namespace OfficeSuite.Calendar.Wpf.Popups.Contracts;

public interface ICalendarPopupProvider
{
    CalloutPopup EventPopup { get; }
    OfficeSuitePopup GroupHeaderPopup { get; }
    OfficeSuitePopup MiniCalendarPopup { get; }
}
