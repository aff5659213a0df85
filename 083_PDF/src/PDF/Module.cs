using System.Windows;
using System.Windows.Interop;
using vc.cppcli;

namespace PDF
{
	public class Module {
		/// <summary>
		/// Runs the native module's global cleanup.
		/// </summary>
		public static void Cleanup()
		{
			Module1.jls();
		}
	}
}
