using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Controls.Wpf.SharpTreeView
{
    /// <summary>
    /// A node of a SharpTreeView: children, expansion (lazily loaded), selection, in-place editing,
    /// and the drag, drop, paste and delete hooks that derived nodes answer.
    /// </summary>
    public class SharpTreeNode : INotifyPropertyChanged
    {
        private bool isExpanded;
        private bool isSelected;
        private bool isEditing;
        private bool hasChildren;

        public SharpTreeNode()
        {
            Children = new SharpTreeNodeCollection(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised on the root when a node below it is added, removed, expanded or collapsed.</summary>
        internal event System.EventHandler TreeChanged;

        public SharpTreeNodeCollection Children { get; }

        public SharpTreeNode Parent { get; internal set; }

        public int Level => Parent == null ? 0 : Parent.Level + 1;

        public bool IsLast => Parent == null || Parent.Children.LastOrDefault() == this;

        public bool LazyLoading { get; set; }

        public bool HasChildren
        {
            get => hasChildren || Children.Count > 0;
            set { hasChildren = value; RaisePropertyChanged(nameof(HasChildren)); }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value)
                    return;
                if (value)
                {
                    EnsureLazyChildren();
                    OnExpanding();
                }
                else
                {
                    OnCollapsing();
                }
                isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
                OnTreeChanged();
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set { if (isSelected != value) { isSelected = value; RaisePropertyChanged(nameof(IsSelected)); } }
        }

        public bool IsEditing
        {
            get => isEditing;
            set { if (isEditing != value) { isEditing = value; RaisePropertyChanged(nameof(IsEditing)); } }
        }

        public virtual object Text => null;

        public virtual bool IsEditable => false;

        public virtual bool IsCheckable => false;

        /// <summary>The check state of a checkable node (null: partly checked).</summary>
        public virtual bool? IsChecked { get; set; }

        public virtual bool ShowIcon => false;

        public object Model => GetModel();

        /// <summary>Loads the children of a lazy node once, before it first expands.</summary>
        public void EnsureLazyChildren()
        {
            if (LazyLoading)
            {
                LazyLoading = false;
                LoadChildren();
            }
        }

        protected virtual void LoadChildren()
        {
        }

        protected virtual void OnExpanding()
        {
        }

        protected virtual void OnCollapsing()
        {
        }

        protected virtual object GetModel() => null;

        public virtual string LoadEditText() => Text?.ToString();

        public virtual bool SaveEditText(string value) => true;

        public virtual void CancelEdit()
        {
        }

        protected virtual IDataObject GetDataObject(SharpTreeNode[] nodes) => null;

        public virtual bool CanDelete(SharpTreeNode[] nodes) => false;

        public virtual void Delete(SharpTreeNode[] nodes) => DeleteWithoutConfirmation(nodes);

        public virtual void DeleteWithoutConfirmation(SharpTreeNode[] nodes)
        {
        }

        public virtual bool CanCut(SharpTreeNode[] nodes) => false;

        public virtual bool CanCopy(SharpTreeNode[] nodes) => false;

        public virtual bool CanPaste(IDataObject data, DragDropKeyStates keyStates) => false;

        /// <summary>Puts the data that the nodes give on the clipboard.</summary>
        public virtual void Copy(SharpTreeNode[] nodes)
        {
            var data = GetDataObject(nodes);
            if (data != null)
                Clipboard.SetDataObject(data, true);
        }

        public virtual void Paste(IDataObject data)
        {
        }

        public virtual DragDropEffects GetDropEffect(DragEventArgs e, int index) => DragDropEffects.None;

        public virtual void Drop(DragEventArgs e, int index)
        {
        }

        /// <summary>Starts a drag of the nodes from the given element with the data the nodes give.</summary>
        public void StartDrag(DependencyObject dragSource, SharpTreeNode[] nodes)
        {
            var data = GetDataObject(nodes);
            if (data != null)
                DragDrop.DoDragDrop(dragSource, data, DragDropEffects.All);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void OnTreeChanged()
        {
            var root = this;
            while (root.Parent != null)
                root = root.Parent;
            root.TreeChanged?.Invoke(root, System.EventArgs.Empty);
        }

        public override string ToString() => Text?.ToString() ?? base.ToString();
    }

    /// <summary>Children of a node; keeps each child's Parent and tells the tree of changes.</summary>
    public class SharpTreeNodeCollection : ObservableCollection<SharpTreeNode>
    {
        private readonly SharpTreeNode owner;

        public SharpTreeNodeCollection(SharpTreeNode owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, SharpTreeNode item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
            owner.OnTreeChanged();
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.Parent = null;
            owner.OnTreeChanged();
        }

        protected override void SetItem(int index, SharpTreeNode item)
        {
            this[index].Parent = null;
            item.Parent = owner;
            base.SetItem(index, item);
            owner.OnTreeChanged();
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.Parent = null;
            base.ClearItems();
            owner.OnTreeChanged();
        }
    }
}
