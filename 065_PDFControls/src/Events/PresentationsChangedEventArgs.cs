/*
 * Event data pairing the presentation collection being replaced with the collection replacing it;
 * both are set once in the constructor, and only subclasses can reset them.
 */
using PDF.Controls.Collections;
using System;

namespace PDF.Controls.Events
{
    public class PresentationsChangedEventArgs : EventArgs
    {
        public PagePresentationsCollection OldPresentations { get; protected set; }
        public PagePresentationsCollection NewPresentations { get; protected set; }

        public PresentationsChangedEventArgs(PagePresentationsCollection oldPresentations,
            PagePresentationsCollection newPresentations)
        {
            OldPresentations = oldPresentations;
            NewPresentations = newPresentations;
        }
    }
}
