/*
 * Start is asynchronous and returns a Task; Stop and Dispose return nothing.
 */
using System.Threading.Tasks;

namespace MiraLor.TagManager
{
    public interface ITagManagerSynchronizer
    {
        Task Start();
        void Stop();
        void Dispose();
    }
}
