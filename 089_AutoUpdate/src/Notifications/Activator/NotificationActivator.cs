using System.Runtime.InteropServices;

namespace AutoUpdate.Notifications.Activator
{
    /// <summary>
    /// The COM class that Windows creates when the user clicks a toast of the program: a program
    /// derives from it, registers the derived class under its COM class id and handles the click in
    /// OnActivated.
    /// </summary>
    public abstract class NotificationActivator : NotificationActivator.INotificationActivationCallback
    {
        public void Activate(string appUserModelId, string invokedArgs, NotificationUserInputData[] data, uint dataCount)
        {
            OnActivated(invokedArgs, new NotificationUserInput(data, dataCount), appUserModelId);
        }

        public abstract void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId);

        /// <summary>
        /// The Windows interface through which a toast's click reaches the activator.
        /// </summary>
        [ComImport]
        [Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [ComVisible(true)]
        public interface INotificationActivationCallback
        {
            void Activate(
                [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
                [In, MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
                [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NotificationUserInputData[] data,
                [In, MarshalAs(UnmanagedType.U4)] uint dataCount);
        }

        /// <summary>
        /// One input of the toast (a text box or a selection) as Windows hands it over.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NotificationUserInputData
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Key;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Value;
        }
    }
}
