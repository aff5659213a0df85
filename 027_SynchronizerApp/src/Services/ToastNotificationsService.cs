/*
 * Shows a Windows toast with the application logo and a caller-supplied message, and calls the
 * window service's Activate on the UI dispatcher when the toast is activated. The toast content
 * refers to the logo by file path, so the logo is saved as a PNG in a temp folder the first time
 * it is needed. ShowToastNotification builds the content with the toolkit's builder, converts it
 * to XML for the platform notifier, and attaches the activation handler before showing the toast.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows;
using System.Windows.Media.Imaging;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

using Microsoft.Toolkit.Uwp.Notifications;
using MiraLor;
using SynchronizerApp.DialogServices;
using ToastNotification = Windows.UI.Notifications.ToastNotification;

namespace SynchronizerApp.Services
{
    public class ToastNotificationsService
    {
        private readonly IDispatcher uiDispatcher;
        private readonly WidgetWindowService mainWindowService;

        public ToastNotificationsService(IDispatcher uiDispatcher, WidgetWindowService mainWindowService)
        {
            this.uiDispatcher = uiDispatcher;
            this.mainWindowService = mainWindowService;
        }

        public void ShowToastNotification(string text)
        {
            // Despite its name, this variable holds the logo's file path, which becomes the app
            // logo source below.
            string title = GetImageTempFilePath("DriveLogoFolderSetup");


            // Two text lines: a fixed first line, then the caller's text.
            ToastContent toastContent = new ToastContent()
            {
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        AppLogoOverride = new ToastGenericAppLogo()
                        {
                            Source = title,
                        },
                        Children =
                        {

                            new AdaptiveText()
                            {
                                Text = "TelreZo"
                            },
                            new AdaptiveText()
                            {
                                Text = text
                            }
                        }
                    }
                }
            };

            // The platform ToastNotification takes an XML document, so the builder's content
            // string is parsed into one.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(toastContent.GetContent());
            var toast = new ToastNotification(doc);
            // Attached before Show, so the handler is in place before the toast can be clicked.
            toast.Activated += NotificationOnActivated;
            DesktopNotificationManagerCompat.CreateToastNotifier().Show(toast);


        }

        private void NotificationOnActivated(ToastNotification sender, object args)
        {
            //we must make this call on UI thread including MainWindow object creation
            uiDispatcher.InvokeAsync(() => mainWindowService.Activate());
        }

        private String GetImageTempFilePath(string imageName)
        {
            // GetTempPath ends with a separator, so plain concatenation gives a QuareFen folder
            // inside the temp folder.
            string dir = Path.GetTempPath() + "QuareFen";
            // The relative Uri is used only to read back its original string when building the
            // file name.
            Uri uri = new Uri(imageName, UriKind.Relative);

            // A failure to create the folder is ignored; the save below then fails too, and that
            // failure is also ignored.
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            catch { }
            // For example, DriveLogoFolderSetup becomes QuareFen\DriveLogoFolderSetup.png under
            // the temp folder.
            string filePath = Path.Combine(dir, Path.GetFileName(uri.OriginalString + ".png"));

            try
            {
                // A file already at this path is reused as it is, so the image is saved only when
                // the file is missing and is never rewritten.
                if (!File.Exists(filePath))
                {
                    ((BitmapSource)(Application.Current.Resources.Image(imageName))).SaveAsPicture(filePath);
                }
            }
            catch { }

            // The path is returned even if saving failed, and then the toast refers to a file that
            // may not exist.
            return filePath;
        }
    }
}
