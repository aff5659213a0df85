/*
 * Wraps a tree of PDF optional content items in view models for display. The constructor builds
 * child view models recursively and tells each child whether this item is turned on or disabled.
 * Setting IsTurnedOn toggles the item through the shared OptionalContent object and then pushes
 * the new state to the children. Each child's IsParentTurnedOn setter cascades further down the
 * subtree. Property changes on the underlying item are re-raised under the same name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PDFCommon.ViewModels
{
    public class OptionalItemViewModel : TreeItemViewModelBase<PDF.OptionalContent.Item>
    {
        private PDF.OptionalContent optional;
        private List<OptionalItemViewModel> children;
        private bool isParentTurnedOn;

        public List<OptionalItemViewModel> Children => children;

        public bool HasChildren => children.Any();

        public OptionalItemViewModel(PDF.OptionalContent optional, PDF.OptionalContent.Item item, bool parentTurnedOnOrDisabled)
            : base(item)
        {
            item.PropertyChanged += Item_PropertyChanged;
            this.optional = optional;
            children = new List<OptionalItemViewModel>();
            // Children get true when this item is on or not enabled; for example, a disabled item
            // that is off still passes true.
            bool childrenDisabledOrTurnedOn = item.IsTurnedOn || !item.IsEnabled;
            IsParentTurnedOn = parentTurnedOnOrDisabled;
            foreach (PDF.OptionalContent.Item childItem in item)
            {
                var itemViewModel = new OptionalItemViewModel(optional, childItem, childrenDisabledOrTurnedOn);
                children.Add(itemViewModel);
            }
        }

        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        public bool IsTurnedOn
        {
            get => Item.IsTurnedOn;
            set
            {
                // Toggle runs only when the requested state differs, so assigning the current
                // value does nothing.
                if (Item.IsTurnedOn != value)
                {
                    optional.Toggle(Item);
                    foreach (var child in children)
                    {
                        // Each child receives the item's new on state, and that child's setter
                        // then recomputes the flag for its own children.
                        child.IsParentTurnedOn = Item.IsTurnedOn;
                    }

                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsParentTurnedOn
        {
            get => isParentTurnedOn;
            set
            {
                // Cascades to the whole subtree; each child receives true when this item is on or
                // disabled, as at construction.
                isParentTurnedOn = value;
                foreach (var child in children)
                {
                    child.IsParentTurnedOn = Item.IsTurnedOn || !Item.IsEnabled;
                }

                RaisePropertyChanged("IsParentTurnedOn");
            }
        }

        public string Name => Item.Name;

        public bool IsLocked => Item.IsLocked;

        public bool IsEnabled => Item.IsEnabled;

        public PDF.ObjectId Id => Item.Id;
    }
}
