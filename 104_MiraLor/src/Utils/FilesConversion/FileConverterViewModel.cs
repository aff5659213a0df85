using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;

namespace MiraLor.Utils.FilesConversion
{
    /// <summary>
    /// Converts a file that the suite cannot open into the destination format, shown in a
    /// WorkingDialog while it runs; Convert gives the converted file's path, or null when nothing was
    /// converted. The conversion itself is the account service's: the file goes up, is converted
    /// there and comes back. The service's API (IBrivoVia) has no conversion call in any part, so
    /// this stand-in converts nothing and says so in the log; the dialog service then reports the
    /// conversion as failed.
    /// </summary>
    public class FileConverterViewModel : DialogAware
    {
        private readonly ILogger logger;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private ConverterState state;

        public FileConverterViewModel(IBrivoViaService brivoViaService, ILogger logger, FileConvertParameters parameters, string destinationExtension)
        {
            this.logger = logger;
            Parameters = parameters;
            DestinationExtension = destinationExtension;
            CancelCommand = new DelegateCommand(() => cancellationTokenSource.Cancel());
        }

        public FileConvertParameters Parameters { get; }

        public string DestinationExtension { get; }

        public ICommand CancelCommand { get; }

        public ConverterState State
        {
            get => state;
            protected set
            {
                SetProperty(ref state, value);
                RaisePropertyChanged(nameof(StateDescription));
            }
        }

        public string StateDescription => State == ConverterState.Uploading ? SharedStrings.CloudFileUploading : null;

        public override void OnDialogClosed()
        {
            cancellationTokenSource.Cancel();
        }

        public virtual Task<string> Convert()
        {
            State = ConverterState.Uploading;
            logger.LogError($"Converting {Path.GetExtension(Parameters.SourceFilePath)} to {DestinationExtension}: the account service's API has no conversion call.");
            State = ConverterState.Idle;
            return Task.FromResult<string>(null);
        }
    }
}
