using System.Windows;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Wpf.Windows.Services;

namespace OfficeSuite.Mail.Wpf.Core;

public class OpenMailViewerWindowAction : TriggerAction<FrameworkElement>
{
    public IMailViewerWindowService MailViewerWindowService { get; set; }

    protected override void Invoke(object parameter)
    {
        // The viewer opens only when the context is this notification type and carries a
        // MailViewContext. Otherwise nothing happens and no callback is made.
        var args = parameter as InteractionRequestedEventArgs<OpenMailViewerWindowNotification>;

        if (args.Context is OpenMailViewerWindowNotification openMailViewerNotification)
        {
            var mailViewContext = openMailViewerNotification.MailViewContext;

            if (mailViewContext != null)
            {
                var parentWindow = Window.GetWindow(AssociatedObject);
                
                // The file context is passed as null; this path shows a message already in the
                // mail view.
                MailViewerWindowService.ShowMailViewerWindow(mailViewContext, null, parentWindow, true);
            }
        }
    }
}
