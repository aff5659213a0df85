/*
 * Event arguments carrying a settable sequence of strings for the dropped files.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Cef
{
    public class FileListDroppedEventArgs : EventArgs
    {
        public IEnumerable<string> DroppedFiles { get; set; }
    }
}
