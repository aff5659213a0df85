/*
 * Exposes a single-instance WCF endpoint for MAPI requests. On each request it looks up the
 * default mail account, which is null when none is set. It then asks the window manager to
 * activate the active window with that account and the request's arguments.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using OfficeSuite.Ipc;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Services;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Contracts;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Messages;

namespace OfficeSuite.Mail.Wpf.Core
{
	[ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single)]
	public class MapiService : IMapiService
	{
		private readonly IWindowsManager windowManager;
		private readonly IMailApplication application;

		public MapiService(IWindowsManager windowManager, IMailApplication application)
		{
			this.windowManager = windowManager;
			this.application = application;
		}

		public void SendMapiRequest(MapiRequest request)
		{
			var account = this.application.DefaultAccount != null ? this.application.GetMailAccount(this.application.DefaultAccount) : null;
			// The service does not use the synchronization context, so the window call is posted
			// to the WPF dispatcher, and InvokeAsync returns without waiting for it.
			Application.Current.Dispatcher.InvokeAsync(() =>
			{
				this.windowManager.ActivateActiveWindow(account, request.Arguments);
			});
		}
	}
}
