/*
 * Mutable data holder describing a file change: account, key, name, operation count, and deletion
 * or rename with old name.
 */
namespace Synchronizer.Core.Notifications
{
    public class FileInfoNotification
    {
        public string Account { get; set; }

        public string FileKey { get; set; }

        public string Name { get; set; }

        public long OperationsCount { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsRenamed { get; set; }

        public string OldName { get; set; }
    }
}
