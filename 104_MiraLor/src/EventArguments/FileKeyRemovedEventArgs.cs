/*
 * Event data holding the FileKey that was removed; only code inside this assembly can create it.
 */
namespace MiraLor.EventArguments
{
    using MiraLor.FileSystemInteractions.XmlSerialization;
    using System;

    public class FileKeyRemovedEventArgs : EventArgs
    {
        internal FileKeyRemovedEventArgs(FileKey removedKey)
        {
            if (removedKey == null)
            {
                throw new ArgumentNullException(nameof(removedKey));
            }

            this.RemovedKey = removedKey;
        }

        /// <summary>
        /// Set once by the constructor, which rejects null, so it is never null.
        /// </summary>
        internal FileKey RemovedKey { get; private set; }
    }
}
