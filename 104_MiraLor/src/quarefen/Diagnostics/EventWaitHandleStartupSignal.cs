using System.Threading;

namespace QuareFen.Diagnostics
{
    /// <summary>
    /// Signals a start-up point by setting the named event that the waiting process created; the
    /// event's name is the point's name, with this process's id after it ("File_Open_1234").
    /// </summary>
    public class EventWaitHandleStartupSignal : IStartupSignal
    {
        public bool TrySignal(string name)
        {
            string eventName = $"{name}_{System.Diagnostics.Process.GetCurrentProcess().Id}";
            if (!EventWaitHandle.TryOpenExisting(eventName, out EventWaitHandle waitHandle))
            {
                return false;
            }

            using (waitHandle)
            {
                return waitHandle.Set();
            }
        }
    }
}
