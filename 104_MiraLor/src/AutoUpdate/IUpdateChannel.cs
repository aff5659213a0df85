/*
 * Exposes the current installer update channel and raises an event when it changes.
 */
using System;
using QuareFen.Configuration.Installer;

namespace MiraLor.AutoUpdate
{
    public interface IUpdateChannel
    {
        UpdateChannel GetUpdateChannel();

        event EventHandler UpdateChannelChanged;
    }
}
