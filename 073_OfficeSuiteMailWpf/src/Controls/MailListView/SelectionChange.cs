/*
 * Batches selection changes on a ListBox by calling its internal SelectionChange object through
 * reflection. The constructor fetches that object from Selector's non-public SelectionChange
 * property. It caches the object's Begin, Select, Unselect and End methods, plus
 * ItemsControl.NewItemInfo and ListBox.MakeSingleSelection. A batch is opened by the first Select
 * or Unselect, collects any number of them, and is closed by Commit. MakeSingleSelection bypasses
 * the batch.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    internal class SelectionChange
    {
        /* When doing brute force reflection, allow some rough patch behind the scenes:
         * this object can live for the lifetime of the app; so we better cache the things we need early on...
         * don't do lots of repetitive work in the event methods Select* / Unselect* */

        private readonly System.Windows.Controls.ListBox listBox;

        private System.Reflection.MethodInfo newItemInfoMethod;
        private System.Reflection.MethodInfo beginMethodInfo;
        private System.Reflection.MethodInfo unselectMethodInfo;
        private System.Reflection.MethodInfo selectMethodInfo;
        private System.Reflection.MethodInfo endMethodInfo;

        private System.Reflection.MethodInfo makeSingleSelectionMethodInfo;

        /// <summary>
        /// This object is read once in the constructor and reused by every later call for this
        /// ListBox.
        /// </summary>
        private object selectionChange;
        /// <summary>
        /// True from the first Select or Unselect until Commit calls End, so Begin runs only once
        /// per batch.
        /// </summary>
        private bool selectionChangeStarted;

        /// <summary>
        /// Busy on this monitor makes CheckReentrancy throw; Commit runs End inside a using block
        /// on it.
        /// </summary>
        private readonly SimpleMonitor monitor = new SimpleMonitor();

        public SelectionChange(System.Windows.Controls.ListBox listBox)
        {
            this.listBox = listBox;

            // The property is non-public on Selector, so it needs the NonPublic and Instance
            // binding flags.
            PropertyInfo propertyInfoFirst = typeof(System.Windows.Controls.Primitives.Selector).GetProperty("SelectionChange", BindingFlags.Instance | BindingFlags.NonPublic);
            selectionChange = propertyInfoFirst.GetValue(listBox);

            var type = selectionChange.GetType();

            // we are using members that are internal!
            newItemInfoMethod = typeof(System.Windows.Controls.ItemsControl).GetMethod("NewItemInfo", BindingFlags.Instance | BindingFlags.NonPublic);
            beginMethodInfo = type.GetMethod("Begin", BindingFlags.Instance | BindingFlags.NonPublic);
            unselectMethodInfo = type.GetMethod("Unselect", BindingFlags.Instance | BindingFlags.NonPublic);
            selectMethodInfo = type.GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic);
            endMethodInfo = type.GetMethod("End", BindingFlags.Instance | BindingFlags.NonPublic);

            makeSingleSelectionMethodInfo = typeof(System.Windows.Controls.ListBox).GetMethod("MakeSingleSelection", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        private void CheckReentrancy()
        {
            if (this.monitor.Busy)
            {
                throw new InvalidOperationException("Reentrant calls are not supported");
            }
        }

        public void Commit()
        {
            this.CheckReentrancy();
            using (this.monitor)
            {
                // Calling Commit with no open batch does nothing.
                if (this.selectionChangeStarted)
                {
                    this.endMethodInfo.Invoke(this.selectionChange, null);
                    this.selectionChangeStarted = false;
                }
            }
        }

        public void Unselect(object item)
        {
            this.CheckReentrancy();

            // Begin opens the batch lazily, so a Commit with no prior change does not call End.
            if (!this.selectionChangeStarted)
            {
                this.beginMethodInfo.Invoke(this.selectionChange, null);
                this.selectionChangeStarted = true;
            }

            // NewItemInfo wraps the raw item with no container and index -1, which are the
            // arguments the internal Select and Unselect take.
            object selectorItemHolder = this.newItemInfoMethod.Invoke(this.listBox, new object[] { item, null, -1 });

            this.unselectMethodInfo.Invoke(this.selectionChange, new object[] { selectorItemHolder });
        }

        public void Select(object item)
        {
            this.CheckReentrancy();

            if (!this.selectionChangeStarted)
            {
                this.beginMethodInfo.Invoke(this.selectionChange, null);
                this.selectionChangeStarted = true;
            }

            object selectorItemHolder = this.newItemInfoMethod.Invoke(this.listBox, new object[] { item, null, -1 });

            // Select receives the wrapped item and the value true.
            this.selectMethodInfo.Invoke(this.selectionChange, new object[] { selectorItemHolder, true });
        }

        public void MakeSingleSelection(ListBoxItem item)
        {
            // This runs directly on the ListBox, without reentrancy checks and outside any open
            // batch.
            this.makeSingleSelectionMethodInfo.Invoke(this.listBox, new object[] { item });
        }
    }
}
