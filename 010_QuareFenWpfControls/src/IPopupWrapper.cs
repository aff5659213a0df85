/*
 * Disposable open state with Opened and Closed events, implemented by AutoClosePopupWrapper.
 */
using System;

namespace QuareFen.Wpf.Controls
{
    internal interface IPopupWrapper : IDisposable
    {
        bool IsOpen { get; set; }

        event EventHandler Opened;

        event EventHandler Closed;
    }
}
