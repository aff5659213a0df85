/*
 * Decides, for each outline row in a tree view, whether the current-page marker is visible.
 * Convert reads the page index, the row's view model, the Document and the TreeView.
 * AreDestinationAndCurrentPageEqual resolves the page a bookmark's action chain ends on, and
 * TryMark keeps a single bookmark marked per page. The marked bookmark and page are instance
 * fields shared by every binding that uses the same converter instance, so one row's result
 * depends on which rows were converted before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using MiraLor.Utils.ValueConverters;
using PDF;
using PDFCommon.ViewModels;

namespace PDFCommon.Converters
{
    public class CurrentPageToBookmarkConverter : BaseMultiValueConverter
    {
        #region Fields

        /// <summary>
        /// The bookmark last given the marker and the page it was given for; -1 means none yet.
        /// TryMark reads and replaces both together.
        /// </summary>
        private PDF.Outline.Item markedItem = null;
        private int markedItemDestination = -1;

        #endregion

        #region Implemented interfaces

        #region IMultiValueConverter

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All four inputs must be set before anything is cast.
            if (values[0] == DependencyProperty.UnsetValue ||
                values[1] == DependencyProperty.UnsetValue ||
                values[2] == DependencyProperty.UnsetValue ||
                values[3] == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            OutlineItemViewModel itemViewModel =
                values[1] as OutlineItemViewModel;

            TreeView outlineView = (TreeView)values[3];

            // A row whose data isn't an outline view model, or an empty tree, leaves the target
            // unchanged.
            if (itemViewModel == null || outlineView.Items.Count == 0)
                return Binding.DoNothing;

            int pageIndex = (int)values[0];

            Document doc = (Document)values[2];

            bool visible = false;
            var selectedItem = outlineView.SelectedItem as OutlineItemViewModel;
            var areDestinationAndCurrentPageEqualForSelectedItem = AreDestinationAndCurrentPageEqual(selectedItem?.Item, doc, pageIndex);
            var isItemEqualsSelectedItem = selectedItem == itemViewModel;
            // Only items in the tree view's Items collection that carry an action can be marked.
            // When the selected bookmark points to the current page, only the selected row can get
            // the marker and every other row stays hidden. Otherwise a row is shown if its own
            // bookmark points to the current page and TryMark accepts it.
            if (outlineView.Items.Contains(itemViewModel) && itemViewModel.Item.Action != null)
            {
                if (areDestinationAndCurrentPageEqualForSelectedItem && isItemEqualsSelectedItem)
                {
                    visible = TryMark(selectedItem.Item, pageIndex);
                }
                else if (areDestinationAndCurrentPageEqualForSelectedItem && !isItemEqualsSelectedItem)
                {
                    visible = false;

                }
                else if (AreDestinationAndCurrentPageEqual(itemViewModel.Item, doc, pageIndex))
                {
                    visible = TryMark(itemViewModel.Item, pageIndex);
                }
            }

            return (visible) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Marks a new bookmark only when both the bookmark and the page differ from the marked
        /// pair, and confirms the exact marked pair; a mixed case returns false. With A marked on
        /// page 3, bookmark B on page 3 is refused, and so is A on page 5.
        /// </summary>
        private bool TryMark(PDF.Outline.Item bookmark, int currentPageIndex)
        {
            var result = false;
            if (this.markedItem != bookmark && markedItemDestination != currentPageIndex)
            {
                this.markedItemDestination = currentPageIndex;
                this.markedItem = bookmark;
                result = true;
            }
            else if (this.markedItem == bookmark && markedItemDestination == currentPageIndex)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Walks the action sequence, collects the target page of each GoTo action, and compares
        /// only the last collected page with currentPageIndex. Destinations whose page lookup
        /// throws are skipped, so a bookmark with no resolvable GoTo never matches.
        /// </summary>
        private bool AreDestinationAndCurrentPageEqual(PDF.Outline.Item bookmark, Document document, int currentPageIndex)
        {
            if (bookmark != null && bookmark.Action != null)
            {
                var sequence = new ActionSequence(document, bookmark.Action);
                var listOfPageIndexes = new List<int>();
                for (int i = 0; i < sequence.Count(); ++i)
                {
                    var action = sequence.GetAction(i);
                    if (action is ActionGoTo actionGoTo)
                    {
                        try
                        {
                            listOfPageIndexes.Add(actionGoTo.Destination.GetPage(document));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                var numberOfPages = listOfPageIndexes.Count;
                if (numberOfPages > 0 && listOfPageIndexes[numberOfPages - 1] == currentPageIndex)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #endregion
    }
}
