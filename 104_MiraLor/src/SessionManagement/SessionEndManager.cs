/*
 * Watches window messages for WM_ENDSESSION and republishes each one as an
 * EndSessionMessageReceived event carrying whether the session ends and the decoded end-session
 * flags.
 */
using System;
using QuareFen.Windows;
using QuareFen.Windows.SessionManagement;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.SessionManagement
{
	internal class SessionEndManager : ISessionEndManager
	{
		private const uint WM_ENDSESSION = 0x0016;

		private readonly ILogger logger;

		public SessionEndManager(ILogger logger)
		{
			this.logger = logger;
		}

		public IntPtr HandleMessage(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, bool handled)
		{
			if (msg == WM_ENDSESSION)
			{
				// A nonzero wParam means the session is ending; zero means it is not.
				var isSessionEnding = (wParam != IntPtr.Zero);
				var endFlags = (EndSessionFlags)(UInt32)lParam;

				logger.LogInfo(
					$"SessionEndTracker: Received WM_ENDSESSION. " +
					$"SessionEnding = {isSessionEnding}, Flags = {endFlags}");

				EndSessionMessageReceived?.Invoke(this, new EndSessionMessageEventArgs(isSessionEnding, endFlags));
			}

			// Always returns zero for every message.
			return IntPtr.Zero;
		}

		public event EventHandler<EndSessionMessageEventArgs>? EndSessionMessageReceived;

		public bool IsSessionEnding { get; set; }
	}
}
