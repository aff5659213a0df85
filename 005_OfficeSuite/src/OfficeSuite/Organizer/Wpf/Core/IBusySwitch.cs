/*
 * Exposes SetBusyState as an IDisposable property, which suits a using statement.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IBusySwitch
{
    IDisposable SetBusyState { get; }
}
