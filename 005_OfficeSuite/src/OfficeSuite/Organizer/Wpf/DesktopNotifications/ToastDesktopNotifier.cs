/*
 * Shows a Windows toast notification built from a DesktopNotificationContext. The context's Data
 * pairs are serialized to JSON as the launch argument, an optional ImagePath entry becomes the app
 * logo, and Title and Text become two text lines. The content is rendered to XML, loaded into a
 * Windows XmlDocument and shown through a notifier from ToastNotificationManager. Any exception is
 * logged and swallowed, so a failed toast never reaches the caller.
 */
using System;
using System.Linq;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using OfficeSuite.Framework;
using GalreRex.DesktopNotifications;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace OfficeSuite.Organizer.Wpf.DesktopNotifications
{
    public class ToastDesktopNotifier : IDesktopNotifier
    {
        /// <summary>
        /// Fully qualified because ILogger in this file is aliased to a different interface.
        /// </summary>
        private readonly OfficeSuite.Framework.ILogger logger;

        public ToastDesktopNotifier(Framework.ILogger logger)
        {
            this.logger = logger;
        }

        public void Show(DesktopNotificationContext context)
        {
            try
            {
                // Takes the first Data entry whose key is exactly ImagePath; with none, no logo
                // override is set.
                string imagePath = context.Data.Where(keyValuePair => keyValuePair.Key == "ImagePath").Select(keyValuePair => keyValuePair.Value).FirstOrDefault();

                var toastContent = new ToastContent()
                {
                    Launch = JsonConvert.SerializeObject(context.Data),
                    Visual = new ToastVisual
                    {
                        BindingGeneric = new ToastBindingGeneric()
                        {
                            AppLogoOverride = imagePath == null ? null : new ToastGenericAppLogo { Source = imagePath },
                            Children ={
                                new AdaptiveText
                                {
                                    Text = context.Title
                                },
                                new AdaptiveText
                                {
                                    Text = context.Text
                                },
                            }
                        }
                    },
                };

                var xml = new XmlDocument();
                xml.LoadXml(toastContent.GetContent());
                var toast = new ToastNotification(xml);
                ToastNotificationManager.CreateToastNotifier().Show(toast);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }
    }
}
