/*
 * Decides at startup whether the process runs as a normal top-level window or as content embedded
 * in a host's tab, keyed on a non-blank "session" command-line switch. RegisterIfRequested checks
 * that switch and requires the main window to implement IDockableWindow. It then registers through
 * TabbedWindowWPFContent with an OfficeGuestApplication wrapper. Only after that succeeds does it
 * start change reporting and publish the embedded HWND, message names and modal reporter. Any
 * exception during registration becomes a Failed result instead of propagating. A DPI helper logs
 * the UI thread's awareness, and a logger class forwards guest-side logging under one tag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.DockGuest.Wpf;
using QuareFen.Docking.Shared;
using QuareFen.Logging;
using QuareFen.Wpf.Windows;
using MiraLor.Utils;

namespace MiraLor
{
	/// <summary>
	/// Registers the embedded-tab content handler when the launch asks for it.
	/// </summary>
	internal static class TabbedWindowContentRegistrar
	{
		/// <summary>
		/// Compared with the awareness value the two user32 calls produce; any other result,
		/// including error values, counts as not per-monitor aware.
		/// </summary>
		private const int PerMonitorDpiAware = 2;

		/// <summary>
		/// Returns an opaque context handle for the calling thread, so it must be called on the UI
		/// thread and passed to GetAwarenessFromDpiAwarenessContext to get a comparable number.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetThreadDpiAwarenessContext")]
		private static extern nint GetThreadDpiAwarenessContext();

		[DllImport("user32.dll", EntryPoint = "GetAwarenessFromDpiAwarenessContext")]
		private static extern int GetAwarenessFromDpiAwarenessContext(nint value);

		/// <summary>
		/// Gets a value indicating whether the launch asked for the mixed-window host path.
		/// </summary>
		/// <param name="parsedArgs">Application command-line arguments keyed by switch name.</param>
		/// <returns><see langword="true"/> when the <c>session</c> switch was supplied.</returns>
		public static bool IsEmbedRequested(System.Collections.Generic.IDictionary<string, string> parsedArgs)
		{
			ArgumentNullException.ThrowIfNull(parsedArgs);

			// A missing key, an empty value or a whitespace-only value all mean no embedding; for
			// example "/session=   " gives false.
			return parsedArgs.TryGetValue("session", out var session) && !string.IsNullOrWhiteSpace(session);
		}

		/// <summary>
		/// Registers embedded-tab content when <c>/session=...</c> is present.
		/// </summary>
		/// <param name="mainWindow">Application main window, which owns this process's embedded content.</param>
		/// <param name="parsedArgs">Application command-line arguments keyed by switch name.</param>
		/// <param name="startupWorkCompleted">Task that completes when startup work has finished.</param>
		public static EmbeddedTabStartup RegisterIfRequested(Window mainWindow, System.Collections.Generic.IDictionary<string, string> parsedArgs, Task startupWorkCompleted = null)
		{
			ArgumentNullException.ThrowIfNull(parsedArgs);

			// This return comes before the mainWindow null check, so a null window is accepted
			// when no session was requested.
			if (!IsEmbedRequested(parsedArgs))
			{
				Log.WriteRelease(nameof(TabbedWindowContentRegistrar), "No usable /session argument; running as a normal top-level window.");
				return EmbeddedTabStartup.NotRequested;
			}

			ArgumentNullException.ThrowIfNull(mainWindow);

			// The indexer cannot throw here, because IsEmbedRequested has already confirmed that
			// the key exists.
			string session = parsedArgs["session"];

			try
			{
				Log.WriteRelease(nameof(TabbedWindowContentRegistrar), "Registering embedded-tab content through the site the host handed this process.");

				// The pattern both tests the type and binds the dockable view that the
				// registration call needs alongside the plain Window.
				if (mainWindow is not IDockableWindow dockable)
				{
					Log.WriteRelease(nameof(TabbedWindowContentRegistrar),
						$"Main window of type '{mainWindow.GetType().Name}' does not implement {nameof(IDockableWindow)}; cannot embed.");
					return EmbeddedTabStartup.Failed;
				}

				var guestApplication = new OfficeGuestApplication(mainWindow);
				// A false result means the switch was present but registration did not take place,
				// so the method returns Failed and no later step runs.
				if (!TabbedWindowWPFContent.TryRegisterFromCommandLine(mainWindow, dockable, guestApplication,
					guestApplication.CommandLine, session, TabbedWindowsGuestLogger.Instance, startupWorkCompleted, guestApplication.Title))
				{
					Log.WriteRelease(nameof(TabbedWindowContentRegistrar), "Embedded-tab launch carried no usable embed request.");
					return EmbeddedTabStartup.Failed;
				}

				// Only once content is registered does the guest start reporting its changes.
				guestApplication.StartReportingChanges();

				// These values are published only after registration succeeds, so
				// EmbeddedContentHwnd is read once the content window exists.
				EmbeddedTabContent.ContentHandle = TabbedWindowWPFContent.EmbeddedContentHwnd;
				EmbeddedTabContent.GuestPresentationMessageName = "QuareFen.Docking.Shared.GuestPresentationChanged";
				EmbeddedTabContent.GuestFocusRequestMessageName = "QuareFen.Docking.Shared.GuestFocusRequested";
				EmbeddedTabContent.ModalReporter = DockGuestRegistration.ReportModal;

				// Hand Error Reporting this tab's own HWND for its screenshot.
				ErrorReporting.SetEmbeddedGuestScreenshotWindow(TabbedWindowWPFContent.EmbeddedContentHwnd);

				Log.WriteRelease(nameof(TabbedWindowContentRegistrar), "Registered embedded-tab content.");
				return EmbeddedTabStartup.Embedded;
			}
			catch (Exception exception)
			{
				// The full exception text is logged and mapped to Failed, so the caller sees the
				// same result as for a non-dockable window or a refused registration.
				Log.WriteRelease(nameof(TabbedWindowContentRegistrar), $"Failed to register embedded-tab content. This process cannot be embedded and will exit. {exception}");
				return EmbeddedTabStartup.Failed;
			}
		}

		/// <summary>
		/// Logs whether the current UI thread is per-monitor DPI aware.
		/// </summary>
		public static void LogUiThreadDpiAwareness()
		{
			// The thread context must be converted to an awareness value before it can be compared
			// with PerMonitorDpiAware.
			int awareness = GetAwarenessFromDpiAwarenessContext(GetThreadDpiAwarenessContext());
			// For example, a system-aware thread (awareness 1) takes the second branch, and the
			// log records the raw number.
			string detail = awareness == PerMonitorDpiAware
				? "The docked tab's UI thread is per-monitor DPI aware."
				: $"The docked tab's UI thread is not per-monitor DPI aware (DPI_AWARENESS {awareness}); its dialogs can be refused the tab's browser with 0x8007139F.";

			Log.WriteRelease(nameof(TabbedWindowContentRegistrar), detail);
		}
	}

	/// <summary>
	/// Routes guest-side logging into the application log under a fixed tag.
	/// </summary>
	internal sealed class TabbedWindowsGuestLogger : ILogger
	{
		/// <summary>
		/// This shared instance is passed to TryRegisterFromCommandLine, and its class holds no
		/// state.
		/// </summary>
		internal static readonly TabbedWindowsGuestLogger Instance = new TabbedWindowsGuestLogger();

		private const string Tag = "TabbedWindows";

		/// <summary>
		/// Every level reports as enabled, so callers never skip building a message.
		/// </summary>
		public bool IsEnabled(QuareFen.Core.Contracts.Interfaces.LogLevel logLevel) => true;

		/// <summary>
		/// Each overload writes through Log.WriteRelease under the same tag without passing the
		/// level on, so entries at different levels are recorded alike.
		/// </summary>
		public void LogDebug(string message) => Log.WriteRelease(Tag, message);
		/// <summary>
		/// Exception-only overloads log ToString, which includes the type, message and stack trace.
		/// </summary>
		public void LogDebug(Exception exception) => Log.WriteRelease(Tag, exception.ToString());
		public void LogDebug(string message, Exception exception) => Log.WriteRelease(Tag, message, exception);
		/// <summary>
		/// Interpolated handlers are expanded with GetFormattedText before writing, so formatting
		/// always happens because IsEnabled returns true.
		/// </summary>
		public void LogDebug(ref LogDebugInterpolatedStringHandler handler) => Log.WriteRelease(Tag, handler.GetFormattedText());
		public void LogDebug(ref LogDebugInterpolatedStringHandler handler, Exception exception) => Log.WriteRelease(Tag, handler.GetFormattedText(), exception);

		public void LogInfo(string message) => Log.WriteRelease(Tag, message);
		public void LogInfo(Exception exception) => Log.WriteRelease(Tag, exception.ToString());
		public void LogInfo(string message, Exception exception) => Log.WriteRelease(Tag, message, exception);
		public void LogInfo(ref LogInfoInterpolatedStringHandler handler) => Log.WriteRelease(Tag, handler.GetFormattedText());
		public void LogInfo(ref LogInfoInterpolatedStringHandler handler, Exception exception) => Log.WriteRelease(Tag, handler.GetFormattedText(), exception);

		public void LogWarn(string message) => Log.WriteRelease(Tag, message);
		public void LogWarn(Exception exception) => Log.WriteRelease(Tag, exception.ToString());
		public void LogWarn(string message, Exception exception) => Log.WriteRelease(Tag, message, exception);
		public void LogWarn(ref LogWarningInterpolatedStringHandler handler) => Log.WriteRelease(Tag, handler.GetFormattedText());
		public void LogWarn(ref LogWarningInterpolatedStringHandler handler, Exception exception) => Log.WriteRelease(Tag, handler.GetFormattedText(), exception);

		public void LogError(string message) => Log.WriteRelease(Tag, message);
		public void LogError(Exception exception) => Log.WriteRelease(Tag, exception.ToString());
		public void LogError(string message, Exception exception) => Log.WriteRelease(Tag, message, exception);
		public void LogError(ref LogErrorInterpolatedStringHandler handler) => Log.WriteRelease(Tag, handler.GetFormattedText());
		public void LogError(ref LogErrorInterpolatedStringHandler handler, Exception exception) => Log.WriteRelease(Tag, handler.GetFormattedText(), exception);
	}
}
