using System;

namespace GalreRex.Organizer.Common.Interfaces
{
    public interface IDateChangedNotifier : IActivatable
    {
        /// <summary>
        /// The event carries no arguments, so handlers must read the current date themselves.
        /// </summary>
        event Action DateChanged;
    }
}
