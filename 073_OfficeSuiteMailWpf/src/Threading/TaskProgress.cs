using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.Threading
{
    /// <summary>
    /// Runs a long operation while its progress is reported through the progress interaction
    /// request.
    /// </summary>
    public static class TaskProgress
    {
        public static Task Track(Func<IProgressReportObserver, CancellationToken, Task> operation, AsyncOperationType operationType,
            ShowProgressInteractionRequest showProgressInteractionRequest) =>
            showProgressInteractionRequest.RaiseAsync(async (progressReportObserver, cancellationToken) =>
            {
                await operation(progressReportObserver, cancellationToken);
                return true;
            });
    }
}
