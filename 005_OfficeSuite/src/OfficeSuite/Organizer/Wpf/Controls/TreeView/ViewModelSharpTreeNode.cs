/*
 * Tree node that wraps a view model fixed at construction. It carries an IsCurrent flag, separate
 * from selection, that raises a change notification only when its value actually changes.
 */
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public class ViewModelSharpTreeNode<TViewModel> : SharpTreeNode
        where TViewModel : IChildrenTreeViewModel<TViewModel>
    {
        private bool isCurrent;

        public ViewModelSharpTreeNode(TViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }

        public TViewModel ViewModel { get; }

        public bool IsCurrent
        {
            get
            {
                return this.isCurrent;
            }
            set
            {
                if (value != this.isCurrent)
                {
                    this.isCurrent = value;
                    this.RaisePropertyChanged("IsCurrent");
                }
            }
        }

    }
}
