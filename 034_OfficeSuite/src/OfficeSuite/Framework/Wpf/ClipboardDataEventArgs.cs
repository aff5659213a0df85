/*
 * Event arguments that carry a clipboard data object, which handlers can read or replace.
 */
using System;
using System.Windows;

namespace OfficeSuite.Framework.Wpf;

public class ClipboardDataEventArgs : EventArgs
{
    public IDataObject Data { get; set; }

    public ClipboardDataEventArgs(IDataObject data)
    {
        Data = data;
    }
}
