/*
 * Event data with no fields, raised to signal that a sync has started.
 */
using System;

namespace Synchronizer.Core.EventArguments
{
    public class SyncStartedEventArgs : EventArgs
    {
    }
}
