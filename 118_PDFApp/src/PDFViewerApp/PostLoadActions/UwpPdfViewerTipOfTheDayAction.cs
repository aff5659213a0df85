/*
 * Post-load action that does no work and returns an already completed task with the result false.
 */
using System.Threading;
using System.Threading.Tasks;
using MiraLor.PostLoadActions;

namespace PDFViewerApp.PostLoadActions;

public class UwpPdfViewerTipOfTheDayAction: IAction
{
  public Task<bool> ExcecuteAsync(CancellationToken token)
  {
    return Task.FromResult(false);
  }
}
