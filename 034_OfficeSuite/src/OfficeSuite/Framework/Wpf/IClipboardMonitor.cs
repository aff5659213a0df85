/*
 * Exposes one event, ClipboardDataChanged, carrying ClipboardDataEventArgs.
 */
using System;

namespace OfficeSuite.Framework.Wpf;

public interface IClipboardMonitor
{
    event EventHandler<ClipboardDataEventArgs> ClipboardDataChanged;
}
