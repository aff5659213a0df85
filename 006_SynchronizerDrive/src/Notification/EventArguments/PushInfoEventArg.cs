/*
 * Event data that MSCNotificationListener raises for each recognized file-system push. It carries
 * the changed entry, its source and destination parents, the mapped action, and the write
 * operations count and old name from the message metadata. Values are stored as given, with no
 * null checks.
 */
using System;
using OfficeSuite.BrivoVia.Data;

namespace Synchronizer.Drive.Notification.EventArguments
{
    public class PushInfoEventArg : EventArgs
    {
        public PushInfoEventArg(
            FileId entry,
            FileId srcParent,
            FileId dstParent,
            NotificationAction action,
            long writeOperationsCount,
            string oldName)
        {
            this.Entry = entry;
            this.SourceParent = srcParent;
            this.DestinationParent = dstParent;
            this.Action = action;
            this.WriteOperationsCount = writeOperationsCount;
            this.OldName = oldName;
        }

        public FileId Entry { get; }

        public FileId SourceParent { get; }

        public FileId DestinationParent { get; }

        public NotificationAction Action { get; }

        public long WriteOperationsCount { get; }

        public string OldName { get; }
    }
}
