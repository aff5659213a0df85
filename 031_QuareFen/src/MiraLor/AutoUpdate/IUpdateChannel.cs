/*
 * Contract that returns the current UpdateChannel and exposes an UpdateChannelChanged event.
 */
using System;

namespace MiraLor.AutoUpdate;

public interface IUpdateChannel
{
    event EventHandler UpdateChannelChanged;

    QuareFen.Configuration.Installer.UpdateChannel GetUpdateChannel();
}
