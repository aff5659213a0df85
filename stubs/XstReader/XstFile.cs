// Plain stand-in for XstReader's archive file (the PST/OST reader is not served here and is not rebuilt):
// the file is opened, so that a missing or locked file fails as it would, and then the archive is refused.
using System;
using System.Collections.Generic;
using System.IO;

namespace XstReader
{
    public class XstFile
    {
        internal const string NotAvailable = "No PST reader is available in this build: the archive cannot be read.";

        public XstFile(string fileName)
        {
            using (new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
            }
            throw new NotSupportedException(NotAvailable);
        }

        public RootFolder ReadFolderTree(bool isOst)
        {
            throw new NotSupportedException(NotAvailable);
        }

        public List<MapiItem> ReadItems(Folder folder)
        {
            throw new NotSupportedException(NotAvailable);
        }

        public void ReadItemDetails<T>(T item, PropertyGetters<T> getters, GuidPropertyGetters<T> guidGetters) where T : MapiItem
        {
            throw new NotSupportedException(NotAvailable);
        }
    }

    /// <summary>
    /// Which properties a detail read fills in.
    /// </summary>
    public class PropertyGetters<T> where T : MapiItem
    {
    }

    /// <summary>
    /// Which named (GUID) properties a detail read fills in.
    /// </summary>
    public class GuidPropertyGetters<T> where T : MapiItem
    {
    }

    public struct NID
    {
        public uint dwValue;
    }

    public class RootFolder
    {
        public Folder Root { get; set; }

        public Folder MailFolder { get; set; }

        public Folder InboxFolder { get; set; }

        public Folder AppointmentFolder { get; set; }

        public Folder ContactFolder { get; set; }

        public Folder TaskFolder { get; set; }

        public Folder DraftsFolder { get; set; }

        public Folder OutboxFolder { get; set; }

        public Folder TrashFolder { get; set; }

        public Folder SentMailFolder { get; set; }
    }

    public class Folder
    {
        public string Name { get; set; }

        public string Comment { get; set; }

        public string ContainerClass { get; set; }

        public bool IsHidden { get; set; }

        public uint ContentCount { get; set; }

        public List<Folder> Folders { get; } = new List<Folder>();

        public List<MapiItem> Items { get; } = new List<MapiItem>();
    }
}
