using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Reflection;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf;

namespace OfficeSuite.Organizer.App.Core
{
	/// <summary>
	/// Responsible for handling of resource assets that are accessible to and used by the app.
	/// </summary>
	internal class WpfAppResourceManager : IResourceManager
	{
		private readonly IGlobalSettings globalSettings;

		protected Dictionary<string, string> resourceMappings = new Dictionary<string, string>
		{
			// each new resource must be added here
			["new_mail_toast_notification_image"] = "/toast_notification_v2.png",
			["new_alarm_sound"] = "/new-alarm.wav",
		};

		public WpfAppResourceManager(IGlobalSettings globalSettings)
		{
			this.globalSettings = globalSettings;
		}

		/// <summary>
		/// A mapped asset is extracted once from the resource package into the cache directory, and
		/// later calls reuse the cached file. An unmapped name throws. If the package lacks the
		/// part, no file is written, but the path is still returned.
		/// </summary>
		public string GetResourceFilePath(string name)
		{
			if (this.resourceMappings.ContainsKey(name))
			{
				// marshal the asset inside the resource package file
				var uri = new Uri(this.resourceMappings[name], UriKind.Relative);
				if (!Directory.Exists(this.globalSettings.ResourcesCacheDirectory))
				{
					Directory.CreateDirectory(this.globalSettings.ResourcesCacheDirectory);
				}

				// copy file from package path to a physical path that can be used to display the image on a toast notification
				var targetPath = Path.Combine(this.globalSettings.ResourcesCacheDirectory, Path.GetFileName(uri.OriginalString));
				if (!File.Exists(targetPath))
				{
					var assetsPackagePath = this.globalSettings.ResourceFileRelativePath;

					// Developer mode fallback
					if (!File.Exists(assetsPackagePath))
					{
						assetsPackagePath = Path.Combine(
							Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
							this.globalSettings.ResourceFileRelativePath);
					}

					using (var package = Package.Open(assetsPackagePath, FileMode.Open, FileAccess.Read))
					{
						if (package.PartExists(uri))
						{
							var part = package.GetPart(uri);
							using (var fileStream = File.Create(targetPath))
							{
								part.GetStream().CopyTo(fileStream);
							}
						}
					}
				}

				return targetPath;
			}
			else
			{
				throw new InvalidOperationException($"Missing resource mapping");
			}
		}
	}
}
