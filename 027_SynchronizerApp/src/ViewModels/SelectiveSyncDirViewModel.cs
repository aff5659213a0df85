/*
 * Each node is one cloud directory in a tree of check boxes for selective sync. Setting IsSelected
 * pushes the value down to every child, and each change calls RefreshChecked, which climbs to the
 * root so that ancestors recompute their tri-state IsChecked and the owner is notified. Size
 * changes and changes to the child list also send TotalSize notifications up to the root. IsDirty
 * compares the current selection with the saved state, and the two Get methods turn a node into
 * storage records.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Prism.Mvvm;
using Synchronizer.Storage.Data;

namespace SynchronizerApp.ViewModels
{
    public class SelectiveSyncDirViewModel : BindableBase
    {

        private bool isSelected;
        private string name;
        private long? size;
        private bool isLoaded;
        /// <summary>
        /// The top node of the tree notifies this owner whenever a check state below it changes.
        /// </summary>
        private IRefreshChecked root;

        public SelectiveSyncDirViewModel(IRefreshChecked root, string name, string key, long? size, SelectiveSyncDirViewModel parent, bool? savedState, long? writeOpTimestamp, bool isSelected = true, bool isLoaded = false)
        {
            Key = key;
            this.name = name;
            this.size = size;
            this.root = root;
            this.isSelected = isSelected;
            // A node with a parent counts as loaded from the start, so only a root can start
            // unloaded.
            this.isLoaded = isLoaded || parent != null;
            WriteOpTimestamp = writeOpTimestamp;
            Children = new ObservableCollection<SelectiveSyncDirViewModel>();
            Children.CollectionChanged += Children_CollectionChanged;
            SavedSelectedState = savedState;
            Parent = parent;
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Key { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Selecting a node under an unselected parent selects the parent first, and the
                // parent's setter then sets all its children to true, siblings included. Example:
                // with the parent off and children A and B, checking A turns on the parent, A and
                // B.
                if (Parent?.IsSelected == false && value)
                {
                    Parent.IsSelected = true;
                }
                SetProperty(ref isSelected, value);
                foreach (SelectiveSyncDirViewModel child in Children)
                {
                    child.IsSelected = value;
                }
                RefreshChecked();
            }
        }

        public bool? IsChecked
        {
            // The result is false when the node is unselected and true when it is selected and
            // every child is fully checked. Otherwise it is null, which marks a partly checked
            // subtree.
            get => !IsSelected || Children.All(x => x.IsChecked == true) ? IsSelected : (bool?)null;
            // A null from a three-state check box flips the current selection.
            set => IsSelected = value ?? !IsSelected;
        }

        public long? Size
        {
            get => size;
            set
            {
                SetProperty(ref size, value);
                RefreshTotalSize();
            }
        }

        public long? WriteOpTimestamp { get; set; }

        public bool IsLoaded
        {
            get => isLoaded;
            set => SetProperty(ref isLoaded, value);
        }

        public long? TotalSize
        {
            get
            {
                // A null own size keeps the total null, because adding to a null long? gives null,
                // while null child totals are skipped. Example: own size 10 with child totals 5
                // and null gives 15.
                long? result = size;
                foreach (SelectiveSyncDirViewModel child in Children)
                {
                    long? childTotalSize = child.TotalSize;
                    if (childTotalSize != null)
                    {
                        result = result + childTotalSize;
                    }
                }
                return result;
            }
        }
        public bool? SavedSelectedState { get; set; }

        public SelectiveSyncDirViewModel Parent { get; }

        public ObservableCollection<SelectiveSyncDirViewModel> Children { get; }

        /// <summary>
        /// A node under an unselected parent is dirty whenever it has a saved state. Otherwise a
        /// selected node with no saved state matches the default and is clean, and any other node
        /// is dirty when its selection differs from the saved value. Example: an unselected node
        /// with a null saved state is dirty.
        /// </summary>
        public bool IsDirty()
        {
            if (Parent?.IsSelected == false)
            {
                return SavedSelectedState != null;
            }
            if (SavedSelectedState == null && IsSelected)
            {
                return false;
            }
            return !(IsSelected == SavedSelectedState);
        }

        public void RefreshChecked()
        {
            RaisePropertyChanged(nameof(IsChecked));
            Parent?.RefreshChecked();
            if (Parent == null)
            {
                root.Refresh();
            }
        }

        public void RefreshTotalSize()
        {
            RaisePropertyChanged(nameof(TotalSize));
            Parent?.RefreshTotalSize();
        }

        public CloudDirectory GetCloudDirectory(bool keepWriteOpTimeStamp)
        {
            long? writeOpTimestamp = WriteOpTimestamp;
            if (keepWriteOpTimeStamp == false)
            {
                // When timestamps are not kept, an unloaded root gets no timestamp.
                if (IsLoaded || Parent != null)
                {
                    writeOpTimestamp = WriteOpTimestamp;
                }
                else
                {
                    writeOpTimestamp = null;
                }
            }
            return new CloudDirectory
            {
                Key = Key,
                Name = Name,
                ParentKey = Parent?.Key,
                Size = Size,
                WriteOperationTimestamp = writeOpTimestamp,
            };
        }

        public SelectiveSyncDirectory GetSelectiveSyncDirectory()
        {
            // Only the top of an unselected subtree gets a record, meaning a root or a child of a
            // selected parent. An unselected node under an unselected parent returns null.
            if (IsSelected == false && (Parent == null || Parent.IsSelected == true))
            {
                return new SelectiveSyncDirectory
                {
                    IsSelected = false,
                    Key = Key,
                };
            }
            return null;
        }

        /// <summary>
        /// Adding or removing children changes the subtree total, so the notification goes up to
        /// the root.
        /// </summary>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshTotalSize();
        }

    }
}
