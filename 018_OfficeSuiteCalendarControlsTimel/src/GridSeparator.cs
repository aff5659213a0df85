/*
 * A Border subclass with no members of its own, told apart only by its type.
 */
using System.Windows.Controls;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class GridSeparator : Border
    {
    }
}
