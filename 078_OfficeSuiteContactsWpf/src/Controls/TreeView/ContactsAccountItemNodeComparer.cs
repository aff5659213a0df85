/*
 * Orders sibling nodes of the contacts tree: a node whose view model Name equals its account's
 * DisplayName comes first, and the rest follow by Name. Both arguments are read through
 * ContactsAccountItemNode.ViewModel, so each must be that node type with a view model, an account
 * and a Name.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
    public class ContactsAccountItemNodeComparer : IComparer<SharpTreeNode>
    {
        #region Helper methods

        /// <summary>
        /// Ranks an account root as 0, and folders or any other view model as Int32.MaxValue.
        /// </summary>
        private int GetFolderIndexOf(ContactsAccountItemViewModel accountItem) =>
            accountItem switch
            {
                ContactsFolderViewModel => Int32.MaxValue,
                ContactsAccountRootViewModel => 0,
                _ => Int32.MaxValue
            };

        /// <summary>
        /// Puts the side whose predicate holds first: left only gives -1, right only gives 1, and
        /// both or neither give 0.
        /// </summary>
        private int CompareSingleCondition(ContactsAccountItemNode left, ContactsAccountItemNode right, Predicate<ContactsAccountItemViewModel> selector)
        {
            var lv = selector(left.ViewModel);
            var rv = selector(right.ViewModel);

            if (lv == rv)
                return 0;
            if (rv)
                return 1;
            return -1;
        }

        /// <summary>
        /// Conditions are tried in order and the first non-zero result decides; if none decides,
        /// the result is 0.
        /// </summary>
        private int Compare(ContactsAccountItemNode left, ContactsAccountItemNode right, params Predicate<ContactsAccountItemViewModel>[] conditions)
        {
            foreach (var condition in conditions)
            {
                var result = CompareSingleCondition(left, right, condition);
                if (result != 0)
                    return result;
            }

            return 0;
        }

        private int CompareMultiple(ContactsAccountItemNode left, ContactsAccountItemNode right, params Func<ContactsAccountItemViewModel, ContactsAccountItemViewModel, int>[] conditions)
        {
            foreach (var condition in conditions)
            {
                var result = condition(left.ViewModel, right.ViewModel);
                if (result != 0)
                    return result;
            }

            return 0;
        }

        #endregion

        public int Compare(SharpTreeNode x, SharpTreeNode y)
        {
            var left = x as ContactsAccountItemNode;
            var right = y as ContactsAccountItemNode;

            // For example, with account display name 'Home', a node named 'Home' sorts before a
            // folder named 'Archive'.
            var result = Compare(left, right,
                    v => v.Name == v.ContactsAccount.DisplayName);
            if (result != 0)
                return result;

            // String.CompareTo compares by the current culture, so for example 'apple' sorts
            // before 'Banana'.
            return CompareMultiple(left, right, (l, r) => l.Name.CompareTo(r.Name));
        }
    }
}
