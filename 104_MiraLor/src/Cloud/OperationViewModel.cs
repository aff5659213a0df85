/*
 * Base view model for a long-running cancellable operation. Its progress, title and text
 * properties are set only by the derived class and stored through ViewModelBase.SetProperty. A
 * derived StartAsync is expected to call CreateNewCancellationToken and pass that token on.
 * CancelAsync and IsCanceled then act on that same source.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Cloud
{
    public abstract class OperationViewModel : ViewModelBase
    {
        private int _progress;
        private bool _isIndeterminate;
        private string _title;
        private string _text;
        private string _optionalText;

        private CancellationTokenSource _cancellationTokenSource;

        public int Progress
        {
            get => _progress;
            protected set => SetProperty(ref _progress, value);
        }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            // Unlike the other properties, this one has a public setter, so outside code can
            // switch the progress display mode.
            set => SetProperty(ref _isIndeterminate, value);
        }

        public string Title
        {
            get => _title;
            protected set => SetProperty(ref _title, value);
        }

        public string OptionalText
        {
            get => _optionalText;
            protected set => SetProperty(ref _optionalText, value);
        }
        
        public string Text
        {
            get => _text;
            protected set => SetProperty(ref _text, value);
        }

        public bool IsCanceled
        {
            // False until a source has been created, then reflects whether cancellation was
            // requested on the newest source.
            get => _cancellationTokenSource?.IsCancellationRequested ?? false;
        }

        public void CancelAsync()
        {
            // Before any source exists this does nothing. Despite the name it completes
            // synchronously.
            _cancellationTokenSource?.Cancel();
        }

        protected CancellationTokenSource CreateNewCancellationToken()
        {
            // Replaces any earlier source, so later cancels and IsCanceled checks no longer reach
            // the token handed out before.
            _cancellationTokenSource = new CancellationTokenSource();
            return _cancellationTokenSource;
        }

        public abstract Task StartAsync();
    }
}
