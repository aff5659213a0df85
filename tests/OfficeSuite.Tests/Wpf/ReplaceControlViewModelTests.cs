using System.Threading;
using System.Threading.Tasks;
using MiraLor;
using Xunit;

namespace OfficeSuite.Tests.Wpf
{
    /// <summary>
    /// The replace bar's commands run the document's replace only while it can replace, and the
    /// replace under way is the bar's running operation.
    /// </summary>
    public class ReplaceControlViewModelTests
    {
        [Fact]
        public void ReplaceRunsOnlyWhileTheDocumentCanReplaceAndIsTheRunningOperation()
        {
            // The view model clears a finished operation through the UI thread's context.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var adapter = new RecordingAdapter();
            var viewModel = new ReplaceControlViewModel(adapter);

            Assert.False(viewModel.ReplaceCommand.CanExecute(null));

            adapter.CanReplace = true;
            Assert.True(viewModel.ReplaceAllCommand.CanExecute(null));

            viewModel.ReplaceCommand.Execute(null);
            Assert.Equal(1, adapter.Next);
            Assert.True(viewModel.HasRunningOperation);

            adapter.Pending.SetResult(true);
            viewModel.ReplaceAllCommand.Execute(null);
            Assert.Equal(1, adapter.All);
        }

        private sealed class RecordingAdapter : IReplaceControlAdapter
        {
            public event CanFindChanged CanFindChanged;

            public event CanReplaceChanged CanReplaceChanged;

            public bool CanFind { get; set; }

            public bool CanReplace { get; set; }

            public int Next { get; private set; }

            public int All { get; private set; }

            public TaskCompletionSource<bool> Pending { get; } = new TaskCompletionSource<bool>();

            public Task FindNext() => null;

            public Task FindPrev() => null;

            public void CancelFind()
            {
                CanFindChanged?.Invoke();
                CanReplaceChanged?.Invoke();
            }

            public Task ReplaceNext()
            {
                Next++;
                return Pending.Task;
            }

            public Task ReplaceAll()
            {
                All++;
                return null;
            }
        }
    }
}
