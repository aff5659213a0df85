/*
 * Stores the last synchronization time in UTC and the tag manager version number.
 */
using System;

namespace MiraLor.TagManager
{
    public interface ITagManagerSynchronizationInfo
    {
        DateTime LastSynchronizationUtc { get; set; }
        long TagManagerVersion { get; set; }
    }
}
