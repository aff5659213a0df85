/*
 * Holds the mutable state of one ruler thumb: its location, drawn geometry, tooltip, tag, update
 * predicate and deletion flags. The type and index come from ThumbObject.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace WordApp
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ThumbItemData : ThumbObject
    {
        public Point location = new Point();
        public object tag = null;
        public Geometry itemGeometry = null;
        public string Tooltip;
        public System.Predicate<double> updateAction = null;
        public bool CanBeDeleted;
        public bool PreDeleteState;
        public bool DoDelete;

        private string DebuggerDisplay => $"Location: {location} Tooltip: {Tooltip}";
    }
}
