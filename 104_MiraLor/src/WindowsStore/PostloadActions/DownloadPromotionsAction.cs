using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.PostLoadActions;
using MiraLor.Promotions;

namespace MiraLor.WindowsStore.PostloadActions;

/// <summary>
/// Startup action of the store edition, which runs without the suite's updater (whose promotions sync fills
/// promotions.xml elsewhere): syncs the promotions from the account service into promotions.xml, so the
/// promotions action after it shows the current ones. Shows nothing itself.
/// </summary>
public class DownloadPromotionsAction : IAction
{
    private const string PromotionsFileName = "promotions.xml";

    private readonly PromotionsSynchronizer promotionsSynchronizer;
    private readonly ILogger logger;

    public DownloadPromotionsAction(IBrivoViaService brivoViaService, ILogger logger)
    {
        this.logger = logger;
        promotionsSynchronizer = new PromotionsSynchronizer(brivoViaService.Api,
            new PromotionsXmlSerializer(PromotionsFileName, brivoViaService), logger);
    }

    public async Task<bool> ExcecuteAsync(CancellationToken token)
    {
        try
        {
            await promotionsSynchronizer.Sync(token);
        }
        catch (Exception e)
        {
            logger.LogError("Downloading the promotions failed.", e);
        }

        return false;
    }
}
