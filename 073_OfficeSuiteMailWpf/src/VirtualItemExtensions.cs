/*
 * Tells a VirtualItem's role from its Level: 0 is a group, 1 a thread and 2 a message; any other
 * level matches none.
 */
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Mail.Wpf;

internal static class VirtualItemExtensions
{
    public static bool IsGroup(this VirtualItem virtualItem) => virtualItem.Level == 0;
    public static bool IsThread(this VirtualItem virtualItem) => virtualItem.Level == 1;
    public static bool IsMessage(this VirtualItem virtualItem) => virtualItem.Level == 2;
}
