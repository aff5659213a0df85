using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

/// <summary>
/// Runs an editor's language detection every few seconds, on the dispatcher, from Start until it is disposed.
/// </summary>
public sealed class DetectLanguageTimer : IDisposable
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(7);
    private readonly SpellCheckViewModel spellCheckViewModel;
    private readonly IDispatcher dispatcher;
    private readonly ILogger logger;
    private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    public DetectLanguageTimer(SpellCheckViewModel spellCheckViewModel, IDispatcher dispatcher, ILogger logger)
    {
        this.spellCheckViewModel = spellCheckViewModel;
        this.dispatcher = dispatcher;
        this.logger = logger;
    }

    public async Task Start()
    {
        var cancellationToken = cancellationTokenSource.Token;
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await Task.Delay(Interval, cancellationToken);
                await await dispatcher.InvokeAsync(() => spellCheckViewModel.DetectLanguageAsync());
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
        }
    }

    public void Dispose() => cancellationTokenSource.Cancel();
}
