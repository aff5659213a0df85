/*
 * Opens a mail viewer window for a view context as a queued dispatcher job, handing on the file
 * association checker the service was built with. The window is activated unless showActivated is
 * false.
 */
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Interfaces;
using MiraLor.Utils;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Windows.Services
{
    public class MailViewerWindowService : IMailViewerWindowService
    {
        private readonly IDispatcher dispatcher;
        private IFileAssociationChecker fileAssociationChecker;

        public MailViewerWindowService(IDispatcher dispatcher, IFileAssociationChecker fileAssociationChecker)
        {
            this.dispatcher = dispatcher;
            this.fileAssociationChecker = fileAssociationChecker;
        }

        public void ShowMailViewerWindow(
            MailViewContext context,
            MailViewerWindowContext windowContext,
            Window parentWindow,
            bool showActivated = true)
        {
            // The window is created inside the queued job, so this method returns before the
            // window exists.
            this.dispatcher.InvokeAsync(() =>
                                {
                                    var window = new MailViewerWindow(context, windowContext, this.fileAssociationChecker);
                                    window.Show();
                                    if (showActivated)
                                    {
                                        window.Activate();
                                    }
                                });
        }
    }
}
