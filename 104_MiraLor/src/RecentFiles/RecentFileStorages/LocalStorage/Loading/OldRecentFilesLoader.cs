using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;
using QuareFen.Logging;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.Loading
{
    /// <summary>
    /// Fills a holder from the older XML recents file (RecentFile and SharedRecentFile elements), newest first up to
    /// the holder's limit, and marks the files of the older favourites file as favourites (adding those not in the
    /// recents). An empty stream adds nothing.
    /// </summary>
    public class OldRecentFilesLoader
    {
        private readonly Stream recentsStream;
        private readonly Stream favouritesStream;

        public OldRecentFilesLoader(Stream recentsStream, Stream favouritesStream = null)
        {
            this.recentsStream = recentsStream ?? throw new ArgumentNullException(nameof(recentsStream));
            this.favouritesStream = favouritesStream;
        }

        public void Load(LocalFilesHolder recentFilesHolder)
        {
            if (recentFilesHolder == null)
            {
                throw new ArgumentNullException(nameof(recentFilesHolder));
            }

            // Malformed XML is logged and swallowed, as for the recent folders, so the holder keeps what was read.
            try
            {
                XElement[] recents = ReadElements(recentsStream)
                    .OrderByDescending(element => (DateTime?)element.Element(nameof(RecentFile.AccessDateUtc)))
                    .Take(recentFilesHolder.Limit)
                    .ToArray();
                recentFilesHolder.RecentFiles.AddRange(Deserialize<RecentFile>(recents));
                recentFilesHolder.SharedRecentFiles.AddRange(Deserialize<SharedRecentFile>(recents));

                foreach (RecentFile favourite in Deserialize<RecentFile>(ReadElements(favouritesStream)))
                {
                    RecentFile recent = recentFilesHolder.RecentFiles.FirstOrDefault(file => string.Equals(file.FilePath, favourite.FilePath, StringComparison.OrdinalIgnoreCase));
                    if (recent == null)
                    {
                        recentFilesHolder.RecentFiles.Add(recent = favourite);
                    }

                    recent.IsFavourite = true;
                }
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(OldRecentFilesLoader), $"Loading old recent files failed with ex: {ex.Message}");
            }
        }

        private static XElement[] ReadElements(Stream stream)
        {
            if (stream == null || stream.Length == 0)
            {
                return new XElement[0];
            }

            return XDocument.Load(stream).Root.Elements().ToArray();
        }

        private static T[] Deserialize<T>(XElement[] elements)
        {
            var serializer = new XmlSerializer(typeof(T));
            return elements.Where(element => element.Name.LocalName == typeof(T).Name)
                .Select(element => (T)serializer.Deserialize(element.CreateReader()))
                .ToArray();
        }
    }
}
