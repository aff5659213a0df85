/*
 * Top-level views the application can show; None is 0, which is the default.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public enum ApplicationView
{
    None,
    MailView,
    AccountSetupView
}
