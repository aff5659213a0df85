/*
 * Wraps a PDF outline tree in view models that carry selection, editing and drag indicator flags.
 * The constructor builds children recursively with parent links and gives each node a fresh Guid.
 * Changes to an item's child collection go to OutlineCollectionHelper.HandleChangeEvent, which
 * receives this node, its Children and the setEditing callback. Property changes on the item are
 * re-raised under the same name. Text, Italic, Bold and Color write straight to the item, while
 * CommitText pushes the document state.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace PDFCommon.ViewModels
{
    using Utils;

    public class OutlineItemViewModel : TreeItemViewModelBase<PDF.Outline.Item>
    {
        private bool isEditing;
        private PDF.Outline outline;
        private ObservableCollection<OutlineItemViewModel> children;

        /// <summary>
        /// The same callback is passed to every child and to the collection change helper.
        /// </summary>
        private Action<OutlineItemViewModel> setEditing;

        private bool isDragBetweenIndicatorVisible;

        private bool isDragIndicatorTop;

        public ObservableCollection<OutlineItemViewModel> Children => children;

        public OutlineItemViewModel Parent { get; private set; }

        public PDF.Outline Outline => outline;

        /// <summary>
        /// Generated anew per instance, so a node rebuilt for the same outline item gets a
        /// different Id.
        /// </summary>
        public Guid Id { get; }

        private bool isSelected;
        /// <summary>
        /// Hides the base member with new, so code that holds this object as a base type reaches
        /// the base IsSelected rather than this field.
        /// </summary>
        public new bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool isExpanded;

        public bool HasChildren => children.Any();

        public bool IsEditing
        {
            get => isEditing;
            set
            {
                isEditing = value;
                RaisePropertyChanged("IsEditing");
            }
        }

        public bool IsDragBetweenIndicatorVisible
        {
            get => isDragBetweenIndicatorVisible;
            set
            {
                isDragBetweenIndicatorVisible = value;
                RaisePropertyChanged("IsDragBetweenIndicatorVisible");
            }
        }

        public bool IsDragIndicatorTop
        {
            get => isDragIndicatorTop;
            set
            {
                isDragIndicatorTop = value;
                RaisePropertyChanged("IsDragIndicatorTop");
            }
        }

        public OutlineItemViewModel(OutlineItemViewModel parent, PDF.Outline.Item item, Action<OutlineItemViewModel> setEditing)
            : base(item)
        {
            Id = Guid.NewGuid();
            item.PropertyChanged += Item_PropertyChanged;
            this.outline = item.Outline;
            this.setEditing = setEditing;
            // Copied from the item once; setting IsExpanded later does not write back to the item.
            IsExpanded = item.IsExpanded;
            Parent = parent;
            children = new ObservableCollection<OutlineItemViewModel>();
            item.CollectionChanged += Item_CollectionChanged;
            foreach (PDF.Outline.Item childItem in item)
            {
                var itemViewModel = new OutlineItemViewModel(this, childItem, setEditing);
                children.Add(itemViewModel);
            }
        }

        /// <summary>
        /// Detaches only this node's CollectionChanged handler; the PropertyChanged handler and the
        /// children's handlers stay attached.
        /// </summary>
        public void UnSubscribe()
        {
            Item.CollectionChanged -= Item_CollectionChanged;
        }

        private void Item_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OutlineCollectionHelper.HandleChangeEvent(e, this, Children, setEditing);
        }

        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        public void CommitText()
        {
            // The Text setter does not push document state; this call does.
            outline.Document.PushState();
        }

        public string Text
        {
            get => Item.Text;
            set
            {
                Item.Text = value;
                NotifyPropertyChanged();
            }
        }

        public bool Italic
        {
            get => Item.Italic;
            set
            {
                Item.Italic = value;
                RaisePropertyChanged("Italic");
            }
        }

        public bool Bold
        {
            get => Item.Bold;
            set
            {
                Item.Bold = value;
                RaisePropertyChanged("Bold");
            }
        }

        public uint Color
        {
            get => Item.Color;
            set
            {
                Item.Color = value;
                RaisePropertyChanged("Color");
            }
        }

        public bool IsExpanded { get => isExpanded;
            set {
                // Raises only on a real change, unlike the other setters in this class.
                if (this.isExpanded != value) {
                    this.isExpanded = value;
                    this.RaisePropertyChanged("IsExpanded");
                }
            }
        }
    }
}
