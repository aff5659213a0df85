using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.BrivoVia;

namespace MiraLor.WindowsStore
{
    /// <summary>
    /// The store edition's promotions panel: the promotions that the suite keeps from the account service
    /// (promotions.xml) and that may show now: active, for this version and edition, for a premium user only those
    /// meant for premium, and not yet seen their maximum number of times. A promotion's offer opens in the store's
    /// upgrader; a dismissed promotion leaves the panel and counts as seen once.
    /// </summary>
    public class MicrosoftStorePromotionsPanelViewModel : BindableBase, IPromotionsPanelViewModel
    {
        private const string PromotionsFileName = "promotions.xml";

        private readonly PromotionsXmlSerializer promotionsSerializer;
        private readonly PromotionVisibilityFilter visibilityFilter = new PromotionVisibilityFilter();
        private readonly IApplicationMode applicationMode;
        private readonly IUpgrader upgrader;

        public MicrosoftStorePromotionsPanelViewModel(IBrivoViaService brivoViaService, IApplicationMode applicationMode, IUpgrader upgrader)
        {
            promotionsSerializer = new PromotionsXmlSerializer(PromotionsFileName, brivoViaService);
            this.applicationMode = applicationMode;
            this.upgrader = upgrader;
            Promotions.CollectionChanged += (sender, args) => RaisePropertyChanged(nameof(HasPromotions));
            OpenCartCommand = new DelegateCommand(() => _ = OpenCart());
            DismissPromotionCommand = new DelegateCommand<PromotionViewModel>(Dismiss);
        }

        public ObservableCollection<PromotionViewModel> Promotions { get; } = new ObservableCollection<PromotionViewModel>();

        public bool HasPromotions => Promotions.Count > 0;

        public ICommand OpenCartCommand { get; }

        public ICommand DismissPromotionCommand { get; }

        /// <summary>
        /// The account service sends each promotion in one language, so the language selects none of them.
        /// </summary>
        public async Task LoadPromotionsAsync(string language)
        {
            Version version = ApplicationUtils.GetCurrentApplicationVersion();
            var promotions = await promotionsSerializer.ReadAsync();

            Promotions.Clear();
            foreach (Promotion promotion in promotions.Where(p => visibilityFilter.Filter(p, version, applicationMode.OneOffEdition, applicationMode.IsPremium)))
            {
                Promotions.Add(new PromotionViewModel(promotion));
            }
        }

        public void ClearPromotions() => Promotions.Clear();

        /// <summary>
        /// The store sells through its own plans, not a cart: its upgrader takes no product or discount code.
        /// </summary>
        private Task OpenCart() =>
            upgrader.Upgrade(TriggeredBySource.custom_promo_sidebar.ToString(), null, null,
                new GA4UserFlowData("Promotions panel", TriggeredBySource.custom_promo_sidebar), null);

        private void Dismiss(PromotionViewModel promotionViewModel)
        {
            Promotions.Remove(promotionViewModel);
            promotionsSerializer.Modify(promotions =>
            {
                foreach (Promotion dismissed in promotions.Where(p => p.Id == promotionViewModel.Promotion.Id))
                {
                    dismissed.IsPresented = true;
                    dismissed.CountOfViews++;
                }
            });
        }
    }
}
