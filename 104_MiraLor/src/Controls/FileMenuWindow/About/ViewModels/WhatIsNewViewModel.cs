/*
 * Backs a "what is new" command whose target URL is looked up asynchronously. InitializeWhatIsNew
 * starts the lookup for a language. Its continuation stores the result and re-queries the command.
 * The command can run only once a successful result is stored and no run is in progress. A run
 * opens the URL in the browser or in the app's dialog, as the result directs.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.DialogServices;
using MiraLor.NewFeatures;
using MiraLor.Utils;
using Prism.Commands;

namespace MiraLor.Controls.FileMenuWindow.About.ViewModels;

public class WhatIsNewViewModel
{
    private readonly IWhatIsNewDialogService _whatIsNewDialogService;
    private readonly DelegateCommand _showWhatIsNewCommand;

    private bool _whatIsNewLoading;
    private WhatIsNewFeatures _whatIsNew;
    private WhatIsNewResult _whatIsNewResult;

    public WhatIsNewViewModel(WhatIsNewFeatures whatIsNew, IWhatIsNewDialogService whatIsNewDialogService)
    {
        _whatIsNew = whatIsNew;
        _whatIsNewDialogService = whatIsNewDialogService;

        _showWhatIsNewCommand = new DelegateCommand(ShowWhatIsNew, CanExecuteWhatIsNew);
    }

    public bool HasWhatIsNew => _whatIsNew != null;
    public ICommand ShowWhatIsNewCommand => _showWhatIsNewCommand;

    public void InitializeWhatIsNew(string language)
    {
        if (_whatIsNew == null)
        {
            return;
        }

        // The continuation runs on the caller's synchronization context, so the field write and
        // CanExecuteChanged happen on that thread. FromCurrentSynchronizationContext throws when
        // the calling thread has no context.
        _whatIsNew.TryGetUrl(language, CancellationToken.None).ContinueWith((task) =>
        {
            _whatIsNewResult = task.Result;
            _showWhatIsNewCommand.RaiseCanExecuteChanged();
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Virtual so that an override can replace the browser launch.
    /// </summary>
    protected virtual void OpenInBrowser(string url)
    {
        UriUtils.OpenSafe(url);
    }

    private void ShowWhatIsNew()
    {
        _whatIsNewLoading = true;

        try
        {
            if(_whatIsNewResult.ShouldOpenInBrowser)
            {
                OpenInBrowser(_whatIsNewResult.Url);
            }
            else
            {
                _whatIsNewDialogService.ShowWhatIsNew(_whatIsNewResult.Url);
            }
        }
        finally
        {
            // The finally block clears the flag and re-queries the command even when opening the
            // URL throws, so the command cannot stay disabled.
            _whatIsNewLoading = false;
            _showWhatIsNewCommand.RaiseCanExecuteChanged();
        }
    }

    private bool CanExecuteWhatIsNew()
    {
        return !_whatIsNewLoading && _whatIsNewResult != null && _whatIsNewResult.Succeeded;
    }
}
