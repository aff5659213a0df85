/*
 * Bindable row for one purchasable consumable pack, with fixed product data set once in the
 * constructor and a selection flag the view can change.
 */
using Prism.Mvvm;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public class ConsumableViewModel : BindableBase
    {
        private bool isSelected;

        public ConsumableViewModel(string inApp, string title, long units, bool isPreselected, string price, bool isHighlighted)
        {
            InApp = inApp;
            Title = title;
            Units = units;
            IsPreselected = isPreselected;
            Price = price;
            IsHighlighted = isHighlighted;
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // SetProperty raises PropertyChanged only when the value differs. IsPreselected is
                // not copied here, so IsSelected starts false.
                SetProperty(ref isSelected, value);
            }
        }

        public string InApp { get; }
        public string Title { get; }
        public long Units { get; }
        public bool IsPreselected { get; }
        public string Price { get;  }
        public bool IsHighlighted { get; }
    }
}
