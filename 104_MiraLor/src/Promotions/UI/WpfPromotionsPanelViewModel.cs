using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.Utils;

namespace MiraLor.Promotions.UI
{
    /// <summary>
    /// The promotions panel of the desktop and sideloaded editions: the promotions that the updater's
    /// promotions sync stored for the user (promotions.xml) and that are meant for the notification
    /// panel and that PromotionVisibilityFilter lets show now. A promotion's action opens its address in
    /// the browser; a dismissed promotion leaves the panel and counts as seen once.
    /// </summary>
    public class WpfPromotionsPanelViewModel : BindableBase, IPromotionsPanelViewModel
    {
        private const string PromotionsFileName = "promotions.xml";

        private readonly PromotionsXmlSerializer promotionsSerializer;
        private readonly PromotionVisibilityFilter visibilityFilter = new PromotionVisibilityFilter();
        private readonly IApplicationMode applicationMode;
        private readonly IUriOpener uriOpener;

        public WpfPromotionsPanelViewModel(IBrivoViaService brivoViaService, IApplicationMode applicationMode, IUriOpener uriOpener)
        {
            promotionsSerializer = new PromotionsXmlSerializer(PromotionsFileName, brivoViaService);
            this.applicationMode = applicationMode;
            this.uriOpener = uriOpener;
            OpenCartCommand = new DelegateCommand<PromotionViewModel>(OpenCart);
            DismissPromotionCommand = new DelegateCommand<PromotionViewModel>(Dismiss);
            Promotions.CollectionChanged += (sender, args) => RaisePropertyChanged(nameof(HasPromotions));
        }

        public ObservableCollection<PromotionViewModel> Promotions { get; } = new ObservableCollection<PromotionViewModel>();

        public bool HasPromotions => Promotions.Count > 0;

        public ICommand OpenCartCommand { get; }

        public ICommand DismissPromotionCommand { get; }

        /// <summary>
        /// The stored promotions carry their text in the language they were downloaded in, so the
        /// language takes no part in the choice.
        /// </summary>
        public async Task LoadPromotionsAsync(string language)
        {
            Version version = ApplicationUtils.GetCurrentApplicationVersion();
            var stored = await promotionsSerializer.ReadAsync();
            ClearPromotions();
            foreach (Promotion promotion in stored.Where(p => visibilityFilter.Filter(p, version, applicationMode.OneOffEdition, applicationMode.IsPremium)))
            {
                Promotions.Add(new PromotionViewModel(promotion));
            }
        }

        public void ClearPromotions()
        {
            Promotions.Clear();
        }

        private void OpenCart(PromotionViewModel promotion)
        {
            string actionUrl = promotion?.Promotion.Payload?.ActionUrl;
            if (!string.IsNullOrEmpty(actionUrl))
            {
                uriOpener.OpenSafe(actionUrl);
            }
        }

        private void Dismiss(PromotionViewModel promotion)
        {
            if (promotion == null || !Promotions.Remove(promotion))
            {
                return;
            }

            promotionsSerializer.Modify(promotions =>
            {
                if (promotions == null)
                {
                    return;
                }

                foreach (Promotion stored in promotions.Where(stored => stored.Id == promotion.Promotion.Id))
                {
                    stored.IsPresented = true;
                    stored.CountOfViews++;
                }
            });
        }
    }
}
