using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// Runs a long operation (an import, a change to many messages) whose progress the shell shows: the operation reports
/// its total and its progress through the observer and gets the token that cancels it; RaiseAsync answers with its
/// result. The progress dialog that would show Total and Progress is in no part, so they are kept here for a view to
/// bind to.
/// </summary>
public class ShowProgressInteractionRequest
{
    private int total;
    private int progress;

    public int Total => total;

    public int Progress => progress;

    public Task<bool> RaiseAsync(Func<IProgressReportObserver, CancellationToken, Task<bool>> operation)
    {
        Interlocked.Exchange(ref total, 0);
        Interlocked.Exchange(ref progress, 0);
        return operation(new Observer(this), CancellationToken.None);
    }

    private sealed class Observer : IProgressReportObserver
    {
        private readonly ShowProgressInteractionRequest request;

        public Observer(ShowProgressInteractionRequest request) => this.request = request;

        public void IncreaseTotal(int addTotal) => Interlocked.Add(ref request.total, addTotal);

        public void IncreaseProgress(int addValue) => Interlocked.Add(ref request.progress, addValue);
    }
}
