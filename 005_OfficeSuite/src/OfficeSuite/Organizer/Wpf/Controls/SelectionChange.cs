/*
 * Drives a ListBox's non-public selection batch by reflection, so several selects and unselects
 * can be queued and applied together. The constructor reads Selector's internal SelectionChange
 * object and looks up its Begin, Select, Unselect and End methods, plus ItemsControl.NewItemInfo
 * and ListBox.MakeSingleSelection. Select and Unselect call Begin on first use, then pass each
 * item as an ItemInfo built by NewItemInfo. Commit calls End and resets the started flag, so the
 * expected order is any number of Select or Unselect calls followed by one Commit. A Commit with
 * nothing pending does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.Controls;

internal class SelectionChange
{
    private readonly ListBox listBox;

    private MethodInfo? newItemInfoMethod;
    private MethodInfo? beginMethodInfo;
    private MethodInfo? unselectMethodInfo;
    private MethodInfo? selectMethodInfo;
    private MethodInfo? endMethodInfo;
    private MethodInfo? makeSingleSelectionMethodInfo;
    private object? selectionChange;
    private bool selectionChangeStarted;
    /// <summary>
    /// Commit holds this monitor while it calls End. CheckReentrancy throws
    /// InvalidOperationException whenever the monitor reports Busy, so any Select, Unselect or
    /// Commit reached from code that End triggers fails.
    /// </summary>
    private readonly SimpleMonitor monitor = new SimpleMonitor();

    public SelectionChange(ListBox listBox)
    {
        this.listBox = listBox;

        var selectionChangeProperty = typeof(Selector).GetProperty("SelectionChange", BindingFlags.NonPublic | BindingFlags.Instance);
        selectionChange = selectionChangeProperty.GetValue(listBox);
        var changeInfoType = selectionChange.GetType();

        newItemInfoMethod = typeof(ItemsControl).GetMethod("NewItemInfo", BindingFlags.NonPublic | BindingFlags.Instance);
        beginMethodInfo = changeInfoType.GetMethod("Begin", BindingFlags.NonPublic | BindingFlags.Instance);
        unselectMethodInfo = changeInfoType.GetMethod("Unselect", BindingFlags.NonPublic | BindingFlags.Instance);
        selectMethodInfo = changeInfoType.GetMethod("Select", BindingFlags.NonPublic | BindingFlags.Instance);
        endMethodInfo = changeInfoType.GetMethod("End", BindingFlags.NonPublic | BindingFlags.Instance);
        makeSingleSelectionMethodInfo = typeof(ListBox).GetMethod("MakeSingleSelection", BindingFlags.NonPublic | BindingFlags.Instance);
    }

    private void CheckReentrancy()
    {
        if (monitor.Busy)
        {
            throw new InvalidOperationException("Reentrant calls are not supported");
        }
    }

    public void Commit()
    {
        CheckReentrancy();
        using (monitor.Enter())
        {
            if (selectionChangeStarted)
            {
                endMethodInfo.Invoke(selectionChange, null);
                selectionChangeStarted = false;
            }
        }
    }

    public void Unselect(object item)
    {
        CheckReentrancy();

        if (!selectionChangeStarted)
        {
            beginMethodInfo.Invoke(selectionChange, null);
            selectionChangeStarted = true;
        }

        // Only the item is known here, so NewItemInfo gets a null container and an index of -1.
        var itemInfo = newItemInfoMethod.Invoke(listBox, new object[] { item, null, -1 });
        unselectMethodInfo.Invoke(selectionChange, new object[] { itemInfo });
    }

    public void Select(object item)
    {
        CheckReentrancy();

        BeginSelectionIfNecessary();
        SelectItem(item);
    }

    private void SelectItem(object item)
    {
        var itemInfo = newItemInfoMethod.Invoke(listBox, new object[] { item, null, -1 });
        selectMethodInfo.Invoke(selectionChange, new object[] { itemInfo, true });
    }

    private void BeginSelectionIfNecessary()
    {
        if (!selectionChangeStarted)
        {
            beginMethodInfo.Invoke(selectionChange, null);
            selectionChangeStarted = true;
        }
    }

    public void Select(IEnumerable<object> items)
    {
        CheckReentrancy();

        BeginSelectionIfNecessary();
        foreach (var item in items)
        {
            SelectItem(item);
        }
    }

    /// <summary>
    /// Invoked directly on the ListBox, outside the Begin/Commit batch and without the reentrancy
    /// check.
    /// </summary>
    public void MakeSingleSelection(ListBoxItem item)
    {
        makeSingleSelectionMethodInfo.Invoke(listBox, new object[] { item });
    }
}
