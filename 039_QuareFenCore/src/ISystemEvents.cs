using System;

namespace QuareFen.Core
{
    /// <summary>
    /// The system events that the suite follows.
    /// </summary>
    public interface ISystemEvents
    {
        event EventHandler TimeChanged;
    }
}
