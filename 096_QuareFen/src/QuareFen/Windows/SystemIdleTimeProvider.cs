using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.UI.Input.KeyboardAndMouse;

namespace QuareFen.Windows;

public sealed class SystemIdleTimeProvider : IIdleTimeProvider
{
	public TimeSpan GetIdleTime()
	{
		var lastInput = new LASTINPUTINFO
		{
			cbSize = (uint)Marshal.SizeOf<LASTINPUTINFO>()
		};

		if (!PInvoke.GetLastInputInfo(ref lastInput))
		{
			// If the query fails, the user is reported as not idle.
			return TimeSpan.Zero;
		}

		// Both counters are milliseconds since boot. For example, TickCount 5,000 with last input
		// at 2,000 gives 3,000 ms idle.
		var elapsed = Environment.TickCount - (int)lastInput.dwTime;

		// Tick counters start at zero when the system boots.
		// Keep the value unsigned so the subtraction wraps correctly.
		return TimeSpan.FromMilliseconds((uint)elapsed);
	}
}
