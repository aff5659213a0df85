/*
 * SetBusyState returns an IDisposable, so callers can scope the busy state with a using block.
 */
using System;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IBusySwitch
    {
        IDisposable SetBusyState { get; }
    }
}
