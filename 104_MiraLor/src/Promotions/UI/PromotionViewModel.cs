namespace MiraLor.Promotions.UI
{
    /// <summary>
    /// One promotion as the promotions panel (IPromotionsPanelViewModel) lists it.
    /// </summary>
    public class PromotionViewModel
    {
        public PromotionViewModel(Promotion promotion)
        {
            Promotion = promotion;
        }

        public Promotion Promotion { get; }
    }
}
