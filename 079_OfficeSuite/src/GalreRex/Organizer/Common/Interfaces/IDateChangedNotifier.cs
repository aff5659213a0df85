/*
 * Raises an argument-free DateChanged event and adds the IActivatable members.
 */
using System;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IDateChangedNotifier : IActivatable
    {
        event Action DateChanged;
    }
}
