/*
 * Shows a mail viewer window for a message context, owned by a parent window and activated unless
 * told otherwise.
 */
using OfficeSuite.Mail.Wpf.Core;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Windows.Services;

public interface IMailViewerWindowService
{
    void ShowMailViewerWindow(MailViewContext context, MailViewerWindowContext windowContext, Window parentWindow, bool showActivated = true);
}
