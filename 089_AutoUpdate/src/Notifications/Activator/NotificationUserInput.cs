using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AutoUpdate.Notifications.Activator
{
    /// <summary>
    /// The values of a toast's inputs at the click, by input id.
    /// </summary>
    public class NotificationUserInput : ReadOnlyDictionary<string, string>
    {
        public NotificationUserInput(NotificationActivator.NotificationUserInputData[] data, uint dataCount)
            : base(new Dictionary<string, string>())
        {
            for (int i = 0; data != null && i < dataCount && i < data.Length; i++)
            {
                Dictionary[data[i].Key] = data[i].Value;
            }
        }
    }
}
