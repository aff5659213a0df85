/*
 * An activatable object that raises a parameterless DateChanged event.
 */
using System;

namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IDateChangedNotifier : IActivatable
    {
        event Action DateChanged;
    }
}
