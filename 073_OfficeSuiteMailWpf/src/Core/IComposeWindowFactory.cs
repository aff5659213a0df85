/*
 * Creates the window used to compose a mail for a given MailCompositionContext.
 */
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Core;

public interface IComposeWindowFactory
{
    Window CreateComposeWindow(MailCompositionContext context);
}
