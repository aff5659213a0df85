/*
 * Orders calendar account nodes in a SharpTreeView tree. The public Compare casts both nodes to
 * CalendarAccountItemNode and ranks them in stages. First come boolean predicates, where a node
 * that satisfies a predicate sorts before one that does not. Then come key comparisons over the
 * view models. Each stage returns the first non-zero result, so later rules only break ties.
 */
using System.Collections.Generic;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView
{
    public class CalendarAccountItemNodeComparer : IComparer<SharpTreeNode>
    {
        /// <summary>
        /// Default calendar folders and account roots rank 0. Other folders rank by OrderIndex, or
        /// int.MaxValue when it is null, and any other item ranks last.
        /// </summary>
        int GetFolderIndexOf(CalendarAccountItemViewModel accountItem)
        {

            if (accountItem is CalendarFolderViewModel)
            {
                CalendarFolderViewModel folderViewModel = accountItem as CalendarFolderViewModel;

                if (folderViewModel.IsDefaultCalendar)
                    return 0;

                return folderViewModel.OrderIndex ?? int.MaxValue;
            }
            else if (accountItem is CalendarAccountRootViewModel)
                return 0;
            else
                return int.MaxValue;
        }

        int CompareSingleCondition(CalendarAccountItemNode left, CalendarAccountItemNode right, System.Predicate<CalendarAccountItemViewModel> selector)
        {
            bool leftMatches = selector(left.ViewModel);
            bool rightMatches = selector(right.ViewModel);

            // Returns 0 when both nodes match or neither does. Otherwise the matching side sorts
            // first, so if only the left node matches the result is -1.
            if (leftMatches == rightMatches)
                return 0;
            else if (rightMatches)
                return 1;
            else
                return -1;
        }

        /// <summary>
        /// Tries the predicates in order, and the first one that separates the two nodes decides.
        /// </summary>
        int Compare(CalendarAccountItemNode left, CalendarAccountItemNode right, params System.Predicate<CalendarAccountItemViewModel>[] conditions)
        {
            foreach (var condition in conditions)
            {
                int compareResult = CompareSingleCondition(left, right, condition);
                if (compareResult != 0)
                    return compareResult;
            }
            return 0;
        }

        int CompareMultiple(CalendarAccountItemNode left, CalendarAccountItemNode right, params System.Func<CalendarAccountItemViewModel, CalendarAccountItemViewModel, int>[] conditions)
        {
            foreach (var condition in conditions)
            {
                int compareResult = condition(left.ViewModel, right.ViewModel);
                if (compareResult != 0)
                    return compareResult;
            }
            return 0;
        }

        public int Compare(SharpTreeNode x, SharpTreeNode y)
        {
            CalendarAccountItemNode otherItemLeft = x as CalendarAccountItemNode;
            CalendarAccountItemNode otherItemRight = y as CalendarAccountItemNode;

            int compareResult;

            // Puts the current principal's default calendar first, then an item whose name equals
            // its account's calendar name.
            compareResult = Compare(otherItemLeft, otherItemRight,
                v => v.IsDefaultCalendar && v.IsCurrentPrincipal,
                v => v.Name == v.CalendarAccount.CalendarName);
            if (compareResult != 0)
                return compareResult;

            compareResult = CompareMultiple(otherItemLeft, otherItemRight,
                (l, r) =>
                {
                    // A missing OrderIndex counts as 0, so null against 2 gives -1 and the
                    // unindexed item sorts first. Equal indexes fall back to Name.CompareTo.
                    int leftIndex = l.OrderIndex ?? 0;
                    int rightIndex = r.OrderIndex ?? 0;
                    return leftIndex.CompareTo(rightIndex);
                },
                (l, r) => l.Name.CompareTo(r.Name));
            if (compareResult != 0)
                return compareResult;

            return 0;
        }
    }

}
