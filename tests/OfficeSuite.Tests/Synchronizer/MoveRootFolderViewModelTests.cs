using System.Threading;
using System.Threading.Tasks;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Events;
using SynchronizerApp.Messages;
using SynchronizerApp.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Synchronizer
{
    public class MoveRootFolderViewModelTests
    {
        [Fact]
        public async Task ShowsTheMovesProgress_AndClosesOnlyWhenTheMoveHasEnded()
        {
            var events = new EventPublisher();
            var viewModel = new MoveRootFolderViewModel(events);
            var move = new TaskCompletionSource<bool>();
            CancellationToken token = default;
            bool closed = false;
            viewModel.RequestClose += result => closed = true;

            viewModel.OnDialogOpened(new MoveRootFolderDialogParameters(t => { token = t; return move.Task; }));
            events.Publish(new MoveRootFolderProgressEvent(2, 3));

            Assert.Equal(67, viewModel.Percentage);
            Assert.False(viewModel.CanCloseDialog());
            Assert.True(token.IsCancellationRequested);

            move.SetResult(true);
            await Task.Yield();

            Assert.True(closed);
            Assert.True(viewModel.CanCloseDialog());
        }
    }
}
