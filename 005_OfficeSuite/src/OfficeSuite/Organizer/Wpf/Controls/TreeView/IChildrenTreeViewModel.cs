/*
 * Exposes the child view models of a tree node.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView;

public interface IChildrenTreeViewModel<TViewModel>
{
    IEnumerable<TViewModel> Children { get; }
}
