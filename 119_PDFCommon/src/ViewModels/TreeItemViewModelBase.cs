/*
 * Base class for tree node view models that holds the wrapped item, fixed at construction.
 */
using MiraLor;

namespace PDFCommon.ViewModels
{
    public abstract class TreeItemViewModelBase<T> : ViewModelBase
    {
        public TreeItemViewModelBase(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
