/*
 * Declares two small contracts: a cancellable synchronization step, and a source of power mode
 * change events.
 */
using OfficeSuite.Organizer.Data;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
    public interface ISynchronizator
    {
        Task SynchronizeAsync(System.Threading.CancellationToken cancellationToken = default);
    }

    public interface ISystemEvents
    {
        event EventHandler<EventArguments.PowerModeChangedEventArgs> PowerModeChanged;
    }
}
