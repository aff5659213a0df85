using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Saving
{
    /// <summary>
    /// Writes the holder's files and shared links to the XML recents file, one RecentFile or SharedRecentFile element
    /// each, in the shape OldRecentFilesLoader reads.
    /// </summary>
    public class RecentFilesSaver
    {
        private readonly Stream stream;

        public RecentFilesSaver(Stream stream)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        public void Save(LocalFilesHolder recentFiles)
        {
            if (recentFiles == null)
            {
                throw new ArgumentNullException(nameof(recentFiles));
            }

            var root = new XElement("RecentFiles",
                recentFiles.RecentFiles.Select(Serialize),
                recentFiles.SharedRecentFiles.Select(Serialize));
            stream.SetLength(0);
            root.Save(stream);
        }

        private static XElement Serialize<T>(T item)
        {
            var element = new XDocument();
            using (var writer = element.CreateWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, item);
            }

            return element.Root;
        }
    }
}
