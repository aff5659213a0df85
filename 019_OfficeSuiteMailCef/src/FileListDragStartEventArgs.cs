/*
 * Event arguments carrying a settable sequence of file strings when dragging starts.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Cef
{
    public class FileListDragStartEventArgs : EventArgs
    {
        public IEnumerable<string> Files { get; set; }
    }
}
