/*
 * Resolves a named resource to a file on disk. On the first request it extracts the resource from
 * a package file into the resources cache directory, and later calls return the cached path. Names
 * map to part URIs through resourceMappings. The package path comes from global settings and is
 * tried as given, then relative to the executing assembly's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Reflection;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf;

namespace OfficeSuite.Organizer.App.Core
{
    internal class WpfAppResourceManager : IResourceManager
    {
        private readonly IGlobalSettings globalSettings;

        /// <summary>
        /// The keys are the names that callers pass. The values are relative part URIs inside the
        /// package, and their file names become the cache file names.
        /// </summary>
        protected Dictionary<string, string> resourceMappings = new Dictionary<string, string>
        {
            { "new_mail_toast_notification_image", "/toast_notification_v3.png" },
            { "new_alarm_sound", "/new-alarm.wav" },
        };

        public WpfAppResourceManager(IGlobalSettings globalSettings)
        {
            this.globalSettings = globalSettings;
        }

        public string GetResourceFilePath(string name)
        {
            if (this.resourceMappings.ContainsKey(name))
            {
                Uri resourceUri = new Uri(this.resourceMappings[name], UriKind.Relative);

                // Created on demand so that File.Create below has a folder to write into.
                if (!Directory.Exists(this.globalSettings.ResourcesCacheDirectory))
                {
                    Directory.CreateDirectory(this.globalSettings.ResourcesCacheDirectory);
                }

                string resourceCachePath = Path.Combine(this.globalSettings.ResourcesCacheDirectory, Path.GetFileName(resourceUri.OriginalString));
                // An existing cache file is returned as it is, without comparing it to the
                // package.
                if (!File.Exists(resourceCachePath))
                {
                    var dataFilePath = this.globalSettings.ResourceFileRelativePath;
                    // A relative path is first resolved against the current working directory,
                    // then against the assembly's folder.
                    if (!File.Exists(dataFilePath)) 
                    {
                        var executablePath = Assembly.GetExecutingAssembly().Location;
                        var executableFolder = Path.GetDirectoryName(executablePath);
                        dataFilePath = Path.Combine(executableFolder, this.globalSettings.ResourceFileRelativePath);
                    }

                    using (Package package = Package.Open(dataFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // When the part is absent, no file is written, but the cache path is still
                        // returned below.
                        if (package.PartExists(resourceUri))
                        {
                            PackagePart packagePart = package.GetPart(resourceUri);

                            using (FileStream waveFileStream = System.IO.File.Create(resourceCachePath))
                            {
                                packagePart.GetStream().CopyTo(waveFileStream);
                            }
                        }
                    }
                }

                return resourceCachePath;
            }
            // A name with no mapping throws instead of returning a path.
            throw new InvalidOperationException("Missing resource mapping");
        }
    }
}
