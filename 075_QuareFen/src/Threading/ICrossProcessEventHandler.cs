using System;

namespace QuareFen.Threading
{
    /// <summary>
    /// An event that every process holding the same name can trigger and receive.
    /// </summary>
    public interface ICrossProcessEventHandler : IDisposable
    {
        event EventHandler<EventArgs> Signaled;

        void Trigger();
    }
}
