/*
 * Exposes the mail viewer application script from the project resources.
 */
namespace OfficeSuite.Mail.MailViewer;

public static class MailViewerResources
{
    public static string MailViewerApplicationScript => Properties.Resources.mail_viewer_application;
}
