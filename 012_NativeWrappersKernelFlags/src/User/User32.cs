using System.Runtime.InteropServices;

namespace NativeWrappers.User
{
    /// <summary>
    /// Functions of the Windows user interface library, user32.dll.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// Lets the given process bring its window to the front.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool AllowSetForegroundWindow(int dwProcessId);
    }
}
