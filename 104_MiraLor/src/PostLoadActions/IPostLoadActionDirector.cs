/*
 * Single asynchronous Supervise entry point for the post-load actions.
 */
using System.Threading.Tasks;

namespace MiraLor.PostLoadActions
{
    public interface IPostLoadActionDirector
    {
        Task Supervise();
    }
}
