/*
 * Carries the dragging flags of a drag, plus whether it swapped the box horizontally or
 * vertically, to handlers of a dragging event.
 */
using System;

namespace PDF.Controls.Annotations
{
    public class DraggingEventArgs : EventArgs
    {
        public DraggingEventArgs(DraggingFlags draggingFlags, Boolean swappedHorizotally, Boolean swappedVertically)
        {
            this.DraggingFlags = draggingFlags;
            this.SwappedHorizotally = swappedHorizotally;
            this.SwappedVertically = swappedVertically;
        }

        public DraggingFlags DraggingFlags { get; }

        public Boolean SwappedHorizotally { get; }

        public Boolean SwappedVertically { get; }
    }
}
