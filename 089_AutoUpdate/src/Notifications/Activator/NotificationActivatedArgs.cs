using System;

namespace AutoUpdate.Notifications.Activator
{
    /// <summary>
    /// A click on a toast: the arguments of the toast or of its button.
    /// </summary>
    public class NotificationActivatedArgs : EventArgs
    {
        public NotificationActivatedArgs(string invokedArgs)
        {
            InvokedArgs = invokedArgs;
        }

        public string InvokedArgs { get; }
    }
}
