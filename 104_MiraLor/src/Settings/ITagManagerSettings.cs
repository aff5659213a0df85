/*
 * Holds the time of the last tag manager check as a DateTime.
 */
using System;

namespace MiraLor.Settings
{
    public interface ITagManagerSettings
    {
        DateTime TagManagerLastCheckTime { get; set; }
    }
}
