/*
 * Disposable popup with a settable open state and open and close events.
 */
using System;

namespace OfficeSuite.Controls.Wpf.Utils
{
    internal interface IPopupWrapper : IDisposable
    {
        event EventHandler Opened;
        event EventHandler Closed;

        bool IsOpen { get; set; }
    }
}
