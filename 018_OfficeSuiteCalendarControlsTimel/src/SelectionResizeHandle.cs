/*
 * A Thumb subclass with no added members; only its type differs.
 */
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class SelectionResizeHandle : Thumb
    {
    }
}
