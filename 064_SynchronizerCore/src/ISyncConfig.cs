/*
 * Configuration contract exposing upload limits, a settable NeedsRefresh flag and an asynchronous
 * Refresh.
 */
using System.Threading.Tasks;

namespace Synchronizer.Core
{
    public interface ISyncConfig
    {
        int UploadSessionExpires { get; }
        bool NeedsRefresh { get; set; }
        long UploadFileSizeLimit { get; }
        Task Refresh();
    }
}
