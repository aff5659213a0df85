/*
 * Payload for tree notifications, holding the event kind, optional data and the related account.
 */
using OfficeSuite.Organizer.Common.Data;
using System;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public class TreeEventArgs : EventArgs
    {
        public TreeEventType EventType { get; set; }

        public object Data { get; set; }

        public Account Account { get; set; }
    }
}
