/*
 * View model for a promotions panel: LoadPromotionsAsync loads the observable Promotions
 * collection for a language, ClearPromotions clears it, and two commands open the cart or dismiss
 * a promotion.
 */
using MiraLor.Utils.Analytics;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor.Promotions.UI
{
    public interface IPromotionsPanelViewModel
    {
        ObservableCollection<PromotionViewModel> Promotions { get; }

        bool HasPromotions { get; }

        ICommand OpenCartCommand { get; }

        ICommand DismissPromotionCommand { get; }

        Task LoadPromotionsAsync(string language);

        void ClearPromotions();
    }
}
