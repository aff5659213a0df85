using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;
using Windows.Win32.UI.WindowsAndMessaging;

namespace QuareFen.Windows;

/// <summary>
/// Finds a top-level window owned by the current process and brings it to the foreground.
/// </summary>
public static class RunningInstanceActivator
{
	/// <summary>
	/// Returns <c>true</c> if a candidate window was found and asked to come forward (the actual SW_RESTORE and SetForegroundWindow calls may still silently no-op under the foreground-stealing prevention policy). Owned windows, cloaked windows, and hidden windows are skipped so we don't surface a modal, a UWP child shell, or a hidden background frame.
	/// </summary>
	public static bool TryBringToForeground()
	{
		// Windows owned by another process are skipped, so only this instance's own window is ever
		// activated.
		var currentProcessId = PInvoke.GetCurrentProcessId();
		var target = HWND.Null;

		PInvoke.EnumWindows((hwnd, _) =>
		{
			if (GetWindowProcessId(hwnd) != currentProcessId)
			{
				return true;
			}

			if (!PInvoke.IsWindowVisible(hwnd))
			{
				return true;
			}

			if (!PInvoke.GetWindow(hwnd, GET_WINDOW_CMD.GW_OWNER).IsNull)
			{
				return true;
			}

			if (IsAppCloaked(hwnd))
			{
				return true;
			}

			target = hwnd;

			// Returning false stops the enumeration, so the first window that passes every filter
			// is the one used.
			return false;
		}, default);

		if (target.IsNull)
		{
			return false;
		}

		// A minimized window is restored first, because bringing it to the foreground alone would
		// leave it minimized.
		if (PInvoke.IsIconic(target))
		{
			PInvoke.ShowWindow(target, SHOW_WINDOW_CMD.SW_RESTORE);
		}

		PInvoke.SetForegroundWindow(target);
		return true;
	}

	private static unsafe uint GetWindowProcessId(HWND hwnd)
	{
		uint pid = 0;
		PInvoke.GetWindowThreadProcessId(hwnd, &pid);
		return pid;
	}

	private static unsafe bool IsAppCloaked(HWND hwnd)
	{
		uint cloaked = 0;

		var hr = PInvoke.DwmGetWindowAttribute(
			hwnd,
			DWMWINDOWATTRIBUTE.DWMWA_CLOAKED,
			&cloaked,
			sizeof(uint));

		// A failed DWM query counts as not cloaked, so the window stays a candidate.
		return hr.Succeeded && (cloaked & PInvoke.DWM_CLOAKED_APP) != 0;
	}
}
