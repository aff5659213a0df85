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
        // MailViewContext. The request is answered either way, so the caller's await ends.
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

        args.Callback(args.Context as OpenMailViewerWindowNotification);
    }
}
