/*
 * Shows desktop notifications through the IDesktopNotifier abstraction, with one implementation
 * that shows nothing and one that shows a Windows toast. The toast version reads an optional logo
 * path from the context's key/value data. It builds adaptive toast content with the title and
 * text, converts it to a WinRT XML document and shows it through DesktopNotificationManagerCompat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.DependencyInjection;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace GalreRex.DesktopNotifications
{
	public class ActivationEventArgs : EventArgs
	{
		public string AppUserModelId { get; set; }
		public IEnumerable<KeyValuePair<string, string>> Data { get; set; }
	}

	public class DesktopNotificationContext
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public IEnumerable<KeyValuePair<string, string>> Data { get; set; }
	}

	public interface IDesktopNotifier
	{
		void Show(DesktopNotificationContext context);
	}

	public class NullDesktopNotification : IDesktopNotifier
	{
		/// <summary>
		/// Accepts any context, including null, and shows nothing.
		/// </summary>
		public void Show(DesktopNotificationContext context)
		{
		}
	}

	public class ToastDesktopNotifier : IDesktopNotifier
	{
		public ToastDesktopNotifier()
		{
		}

		public void Show(DesktopNotificationContext context)
		{
			const string ImagePathKey = "ImagePath";

			// Any exception in building or showing the toast is caught and dropped, so Show never
			// throws to its caller.
			try
			{
				// Only the first "ImagePath" entry is used; if none exists the toast has no
				// logo. A null Data throws here and is swallowed below.
				var imagePath = context.Data
					.Where(keyValuePair => keyValuePair.Key == ImagePathKey)
					.Select(keyValuePair => keyValuePair.Value)
					.FirstOrDefault();

				// Launch carries all of Data serialized by Json.NET, so the ImagePath pair is
				// included as well.
				var toast = new ToastContent()
				{
					Launch = JsonConvert.SerializeObject(context.Data),
					Visual = new ToastVisual()
					{
						BindingGeneric = new ToastBindingGeneric()
						{
							AppLogoOverride = imagePath == null ? null : new ToastGenericAppLogo()
							{
								Source = imagePath
							},
							Children =
							{
								new AdaptiveText()
								{
									// Title and Text become the first and second text lines of the
									// toast.
									Text = context.Title
								},
								new AdaptiveText()
								{
									Text = context.Text
								}
							}
						}
					}
				};

				var xmlDocument = new XmlDocument();
				// ToastNotification takes a Windows.Data.Xml.Dom document, so the generated XML
				// string is parsed into one first.
				xmlDocument.LoadXml(toast.GetContent());

				var desktopToast = new ToastNotification(xmlDocument);

				var toastNotifier = DesktopNotificationManagerCompat.CreateToastNotifier();
				toastNotifier.Show(desktopToast);
			}
			catch (Exception)
			{
			}
		}
	}
}
