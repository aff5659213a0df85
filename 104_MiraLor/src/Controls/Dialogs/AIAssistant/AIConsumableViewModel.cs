/*
 * Wraps one purchasable token pack for data binding. All offer details are fixed when it is
 * constructed, and only the selection flag can change afterwards, raising a change notification
 * through the Prism base class so bound views update.
 */
using Prism.Mvvm;

namespace MiraLor.Controls.Dialogs.AIAssistant
{
    public class AIConsumableViewModel : BindableBase
    {
        private bool isSelected;

        public AIConsumableViewModel(string inApp,
            string title,
            long numberOfTokens,
            bool isPreselected,
            string price,
            bool isHighlighted)
        {
            InApp = inApp;
            Title = title;
            NumberOfTokens = numberOfTokens;
            IsPreselected = isPreselected;
            Price = price;
            IsHighlighted = isHighlighted;
        }

        public bool IsSelected
        {
            get => isSelected;
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one.
            set => SetProperty(ref isSelected, value);
        }

        public string InApp { get; }

        public string Title { get; }

        public long NumberOfTokens { get; }

        public bool IsPreselected { get; }

        public string Price { get; }

        public bool IsHighlighted { get; }
    }
}
