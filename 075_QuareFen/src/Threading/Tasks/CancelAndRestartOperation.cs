/*
 * Tracks at most one current operation: starting a new one cancels the previous token source, and
 * only the current source can clear Processing.
 */
namespace QuareFen.Threading.Tasks
{
    using System.Threading;

    public class CancelAndRestartOperation
    {
        private CancellationTokenSource? cts;

        public bool Processing { get; private set; }

        public CancellationTokenSource BeginOperation()
        {
            if (cts != null)
            {
                cts.Cancel();
            }

            var result = new CancellationTokenSource();

            cts = result;
            Processing = true;
            return result;
        }

        public void EndOperation(CancellationTokenSource cancellationTokenSource)
        {
            // A stale source ending after a newer operation began is ignored, so Processing stays
            // true.
            if (cts == cancellationTokenSource)
            {
                cts = null;
                this.Processing = false;
            }
        }
    }
}
