/*
 * Contract that returns an IObservable stream for a requested event type, which callers subscribe
 * to.
 */
using System;

namespace Synchronizer.Common.Events;

public interface ISubscriber
{
    IObservable<TEvent> GetEvent<TEvent>();
}
