/*
 * Event data with no payload of its own, so handlers learn only that the event fired.
 */
using System;

namespace Spreadsheet.EventSources
{
    public class CommentChangedEventArgs : EventArgs
    {
    }
}
