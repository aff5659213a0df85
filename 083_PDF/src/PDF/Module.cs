using System.Windows;
using System.Windows.Interop;
using vc.cppcli;

namespace PDF
{
	public class Module {
		private static Environment mEnvironment;

		/// <summary>
		/// Starts the module for the program's host environment, which runs the engine's work on
		/// its UI thread; Cleanup ends it.
		/// </summary>
		public static void Startup(Environment environment)
		{
			mEnvironment = environment ?? throw new System.ArgumentNullException(nameof(environment));
		}

		/// <summary>
		/// Runs the native module's global cleanup.
		/// </summary>
		public static void Cleanup()
		{
			Module1.jls();
			mEnvironment = null;
		}
	}
}
