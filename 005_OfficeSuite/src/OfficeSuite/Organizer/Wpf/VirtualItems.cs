/*
 * Exposes a virtual collection view manager as IVirtualItems by passing counting, enumeration,
 * parent lookup and removal straight to it. This class keeps no state of its own beyond the
 * manager reference.
 */
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using System.Collections;
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf;

class VirtualItems : IVirtualItems
{
    public VirtualItems(IVirtualCollectionViewManager viewManager)
    {
        this.viewManager = viewManager;
    }

    /// <summary>
    /// The manager is cast to IVirtualItemCollection here, so a manager that does not implement
    /// that interface throws InvalidCastException.
    /// </summary>
    public int Count => ((IVirtualItemCollection)viewManager).Count;

    public VirtualItem FindParent(VirtualItem virtualItem)
    {
        return viewManager.FindParent(virtualItem);
    }

    public IEnumerator<VirtualItem> GetEnumerator()
    {
        return viewManager.GetEnumerator();
    }

    public bool Remove(VirtualItem virtualItem)
    {
        return viewManager.Remove(virtualItem);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private readonly IVirtualCollectionViewManager viewManager;
}
