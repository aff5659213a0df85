/*
 * Carries the dragged data together with the account tree node it targets.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView;

public interface IDropContext
{
    object DropData { get; }

    AccountItemNode Node { get; }
}
