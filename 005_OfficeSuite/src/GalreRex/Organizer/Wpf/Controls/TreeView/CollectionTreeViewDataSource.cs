/*
 * Shows a fixed collection of view models as a tree. The constructor puts one node per view model
 * under a new root. LoadData then walks each view model's Children recursively and adds a node for
 * every child, so the tree reflects the Children present when LoadData ran. The members for
 * observer state, checked items and host state return fixed values or do nothing.
 */
using MiraLor.LockedFeatures;
using GalreRex.Controls.Wpf.SharpTreeView;
using GalreRex.Framework;
using GalreRex.Organizer.Common.Interfaces;
using GalreRex.Organizer.Wpf.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GalreRex.Organizer.Wpf.Controls.TreeView
{
    public class CollectionTreeViewDataSource<TViewModel> : ITreeViewDataSource, INotifyPropertyChanged
        where TViewModel : IChildrenTreeViewModel<TViewModel>
    {
        public CollectionTreeViewDataSource(ILogger logger, IUserManager userManager, ILockedFeatureDialogService lockedFeaturesDialogService, IEnumerable<TViewModel> collection)
        {
            Root = new RootTreeNode(logger, userManager, lockedFeaturesDialogService);
            foreach (var viewModel in collection)
            {
                ViewModelSharpTreeNode<TViewModel> viewModelSharpTreeNode = new ViewModelSharpTreeNode<TViewModel>(viewModel);
                Root.Children.Add(viewModelSharpTreeNode);
            }
        }

        public SharpTreeNode Root { get; }

        public bool IsObserverEnabled { get => false; set { } }

        public bool IsUpdatingRootPosition => false;

        public event EventHandler<AccountItemsDataSourceEventArgs> AccountDataSourceLoaded;
        public event PropertyChangedEventHandler? PropertyChanged;

        public IEnumerable<AccountItemViewModel> GetCheckedItems()
        {
            return Enumerable.Empty<AccountItemViewModel>();
        }

        private void LoadChildrenRecursive(SharpTreeNode treeNode)
        {
            // The cast relies on every node below the root being a ViewModelSharpTreeNode, which
            // holds because the constructor and this method add no other kind.
            ViewModelSharpTreeNode<TViewModel> n = treeNode as ViewModelSharpTreeNode<TViewModel>;
            TViewModel viewModel = n.ViewModel;
            foreach (var childViewModel in viewModel.Children)
            {
                ViewModelSharpTreeNode<TViewModel> childTreeNode = new ViewModelSharpTreeNode<TViewModel>(childViewModel);
                treeNode.Children.Add(childTreeNode);
                // Depth first: a child's whole subtree is added before its next sibling, so A with
                // children B (which holds D) and C is built in the order B, D, C.
                LoadChildrenRecursive(childTreeNode);
            }
        }

        /// <summary>
        /// The constructor creates only the root's direct children; this call builds every level
        /// below them.
        /// </summary>
        public void LoadData()
        {
            foreach (var rootNode in Root.Children)
            {
                LoadChildrenRecursive(rootNode);
            }
        }

        public void SetHostState(TreeViewHostState hostState)
        {
        }
    }
}
