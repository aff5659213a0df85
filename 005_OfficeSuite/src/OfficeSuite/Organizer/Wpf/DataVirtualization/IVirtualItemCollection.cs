/*
 * An enumerable set of virtual items with a count and a removal that reports success as a bool.
 */
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IVirtualItemCollection : IEnumerable<VirtualItem>
{
    int Count { get; }

    bool Remove(VirtualItem virtualItem);
}
