/*
 * Exception a share implementation can throw for a file the sync does not track;
 * ContextMenuService maps it to its own fault message.
 */
using System;

namespace Synchronizer.WCF.Services.Exceptions
{
    public class FileNotSyncedException : Exception
    {
        public FileNotSyncedException()
        {
        }

        public FileNotSyncedException(string message) : base(message)
        {
        }
    }
}
