using System.Threading.Tasks;
using System.Threading;

namespace Spreadsheet.ViewModels.Preview
{
    /// <summary>
    /// A container to some task data
    /// </summary>
    class TaskInfo
    {
        /// <summary>
        /// The manager disposes cancelationSource when it drops the entry.
        /// </summary>
        public Task t;
        public CancellationTokenSource cancelationSource;
    }

}
