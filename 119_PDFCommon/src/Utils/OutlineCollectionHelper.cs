/*
 * Mirrors change notifications from a collection of PDF outline items into the
 * OutlineItemViewModel children of one parent. Added items get new view models at the notified
 * index, removed ones are unsubscribed and dropped, moves are repeated on the view models, and a
 * reset unsubscribes and clears them all. The static lastRemoved, shared across every parent and
 * every call, lets a remove followed by an add of the same item count as a relocation rather than
 * a new entry.
 */
using static PDF.Outline;
using PDFCommon.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace PDFCommon.Utils
{
    public static class OutlineCollectionHelper
    {
        private static Item lastRemoved;
        public static void HandleChangeEvent(NotifyCollectionChangedEventArgs e,
            OutlineItemViewModel parent, ObservableCollection<OutlineItemViewModel> children,
            Action<OutlineItemViewModel> setEditing)
        {
            // Replace and any other unlisted action leave children unchanged.
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    int newItemIndex = 0;
                    foreach (Item newItem in e.NewItems)
                    {
                        OutlineItemViewModel newModel = new OutlineItemViewModel(parent, newItem, setEditing);
                        children.Insert(e.NewStartingIndex + newItemIndex, newModel);

                        // An item that was just removed and then re-added is only selected; any
                        // other new item is put into editing through setEditing.
                        if (lastRemoved != newItem)
                        {
                            setEditing(newModel);
                        }
                        else
                        {
                            newModel.IsSelected = true;
                        }
                        // Cleared after each added item, so only the first add that follows a
                        // remove can match it.
                        lastRemoved = null;
                        newItemIndex++;
                    }
                    if (parent != null)
                    {
                        // Expanded so that the newly added children are visible.
                        parent.IsExpanded = true;
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (Item oldItem in e.OldItems)
                    {
                        OutlineItemViewModel oldModel = children.FirstOrDefault(x => x.Item == oldItem);
                        lastRemoved = oldItem;
                        children.Remove(oldModel);
                        oldModel.UnSubscribe();
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    foreach (Item oldItem in e.OldItems)
                    {
                        OutlineItemViewModel newModel = children.FirstOrDefault(x => x.Item == oldItem);
                        children.Move(e.OldStartingIndex, e.NewStartingIndex);
                        newModel.IsSelected = true;
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    foreach (OutlineItemViewModel oldModel in children)
                    {
                        oldModel.UnSubscribe();
                    }
                    children.Clear();
                    break;
            }
        }
    }
}
