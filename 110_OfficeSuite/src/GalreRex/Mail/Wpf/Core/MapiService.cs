/*
 * Accepts MAPI requests as a service and activates the active window on the WPF dispatcher,
 * passing the default mail account and the request arguments.
 */
using GalreRex.Mail.Core;
using GalreRex.Mail.Ipc;
using GalreRex.Mail.Wpf.Services;
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows;

namespace GalreRex.Mail.Wpf.Core
{
    /// <summary>
    /// A single instance serves all calls and calls do not run on the synchronization context, so
    /// UI work has to be posted to the dispatcher.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single)]
    class MapiService : IMapiService, IService
    {
        private readonly IWindowsManager windowManager;
        private readonly IApplication application;

        public MapiService(IWindowsManager windowManager, IApplication application)
        {
            this.windowManager = windowManager;
            this.application = application;
        }

        public void SendMapiRequest(MapiRequest request)
        {
            // Resolved on the calling thread; null when no default account is set.
            var mailAccount = application.DefaultAccount != null ? application.GetMailAccount(application.DefaultAccount) : null;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                windowManager.ActivateActiveWindow(mailAccount, request.Arguments);
            });
        }
    }
}
