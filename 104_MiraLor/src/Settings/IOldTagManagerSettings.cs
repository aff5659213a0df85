/*
 * Tag manager state: the time of the last check.
 */
using System;

namespace MiraLor.Settings
{
    public interface IOldTagManagerSettings
    {
        DateTime TagManagerLastCheckTime { get; set; }
    }
}
