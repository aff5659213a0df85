using System.Runtime.InteropServices;

namespace OfficeSuite.Localization.Utils
{
    public class NativeMethods
    {
        /// <summary>
        /// Gets a list of keyboard layout handles.
        /// </summary>
        /// <param name="nBuff">The maximum number of handles that the buffer can hold</param>
        /// <param name="lpList">A pointer to a buffer that receives the keyboard layout handles.</param>
        /// <returns>
        /// If the function succeeds, the return value is the number of keyboard layout handles 
        /// copied to the buffer pointed to by lpList.
        /// </returns>
        [DllImport("user32.dll", EntryPoint = "GetKeyboardLayoutList")]
        public static extern uint GetKeyboardLayoutList(int nBuff, [Out] nint[] lpList);
    }

}
