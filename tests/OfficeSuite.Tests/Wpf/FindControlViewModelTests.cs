using System.Threading.Tasks;
using MiraLor;
using Xunit;

namespace OfficeSuite.Tests.Wpf
{
    /// <summary>
    /// The find bar's commands (MiraLor.DelegateCommand, which hands on the command parameter) run
    /// the document's find only while it can find.
    /// </summary>
    public class FindControlViewModelTests
    {
        [Fact]
        public void FindCommandsRunTheAdaptersSearchOnlyWhileItCanFind()
        {
            var adapter = new RecordingAdapter();
            var viewModel = new FindControlViewModel(adapter);
            int changes = 0;
            viewModel.FindNextCommand.CanExecuteChanged += (s, e) => changes++;

            Assert.False(viewModel.FindNextCommand.CanExecute("next"));

            adapter.CanFind = true;
            Assert.True(viewModel.FindNextCommand.CanExecute("next"));
            Assert.True(viewModel.FindPrevCommand.CanExecute(null));

            viewModel.FindNextCommand.Execute("next");
            viewModel.FindNextCommand.Execute(null);
            viewModel.FindPrevCommand.Execute(null);
            viewModel.CancelFindCommand.Execute(null);

            Assert.Equal(2, adapter.Next);
            Assert.Equal(1, adapter.Prev);
            Assert.Equal(1, adapter.Cancelled);
            Assert.False(viewModel.HasRunningOperation);

            ((DelegateCommand)viewModel.FindNextCommand).RaiseCanExecuteChanged();
            Assert.Equal(1, changes);
        }

        private sealed class RecordingAdapter : IFindControlAdapter
        {
            public event CanFindChanged CanFindChanged;

            public bool CanFind { get; set; }

            public int Next { get; private set; }

            public int Prev { get; private set; }

            public int Cancelled { get; private set; }

            // No task: nothing is left running for the view model to watch.
            public Task FindNext()
            {
                Next++;
                return null;
            }

            public Task FindPrev()
            {
                Prev++;
                return null;
            }

            public void CancelFind()
            {
                Cancelled++;
                CanFindChanged?.Invoke();
            }
        }
    }
}
