/*
 * Kinds of file and directory change that a notification can carry.
 */
namespace Synchronizer.Drive.Notification
{
    public enum NotificationAction
    {
        DirectoryDeleted = 0,
        FileVersionRestored = 1,
        /// <summary>
        /// Values continue implicitly from 1, so FileRenamed is 2 and DirectoryShareChanged is 12.
        /// </summary>
        FileRenamed,
        FileMoved,
        FileDeleted,
        FileCreatedOrChanged,
        FileCopied,
        FileShareChanged,
        DirectoryRenamed,
        DirectoryMoved,
        DirectoryCreated,
        DirectoryCopied,
        DirectoryShareChanged
    }
}
