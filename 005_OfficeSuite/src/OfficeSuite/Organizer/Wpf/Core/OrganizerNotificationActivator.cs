/*
 * Handles toast activations by parsing the arguments string as JSON key/value pairs and raising a
 * static Activated event that carries them with the app user model id.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using OfficeSuite.DesktopNotifications;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OfficeSuite.Organizer.Wpf.Core
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9E07B405-6CE8-46BD-8ECE-0955FC3ED2D9")]
    [ComSourceInterfaces(typeof(NotificationActivator.INotificationActivationCallback))]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OrganizerNotificationActivator : NotificationActivator
    {
        /// <summary>
        /// The event is static, so subscribers need no reference to the instance that receives the
        /// call.
        /// </summary>
        public static event EventHandler<ActivationEventArgs> Activated;

        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            // Json.NET reads each pair as an object such as {"Key":"id","Value":"5"}; invalid JSON
            // throws here, and Activated is not raised.
            IEnumerable<KeyValuePair<string, string>> data = JsonConvert.DeserializeObject<IEnumerable<KeyValuePair<string, string>>>(arguments);

            Activated?.Invoke(this, new ActivationEventArgs()
            {
                AppUserModelId = appUserModelId,
                Data = data
            });
        }
    }
}
