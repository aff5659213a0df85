using System.Threading;
using System.Threading.Tasks;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;

namespace MiraLor.PostLoadActions;

/// <summary>
/// Startup action: fills the promotions panel in the given language. The first start of a version only records
/// the version as allowed (PromotionsAdmission), so promotions show from its next start on.
/// </summary>
public class PromotionsAction : IAction
{
    private readonly IPromotionsPanelViewModel promotionsViewModel;
    private readonly PromotionsAdmission admission;
    private readonly string language;

    public PromotionsAction(IPromotionsPanelViewModel promotionsViewModel, PromotionsAdmission admission, string language)
    {
        this.promotionsViewModel = promotionsViewModel;
        this.admission = admission;
        this.language = language;
    }

    /// <summary>
    /// Reports whether the panel holds promotions afterwards.
    /// </summary>
    public async Task<bool> ExcecuteAsync(CancellationToken token)
    {
        if (!admission.AreAllowed())
        {
            await admission.UpdateAllowance();
            return false;
        }

        await promotionsViewModel.LoadPromotionsAsync(language);
        return promotionsViewModel.HasPromotions;
    }
}
