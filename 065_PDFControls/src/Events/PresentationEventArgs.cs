/*
 * Names a presentation by its collection and index, not by reference; Presentation looks it up
 * through the collection's indexer on each read, so it also attaches the page currently at that
 * index.
 */
using PDF.Controls.Collections;
using System;

namespace PDF.Controls.Events
{
    public class PresentationEventArgs : EventArgs
    {
        public PresentationEventArgs(PagePresentationsCollection presentations, int index)
        {
            Presentations = presentations;
            Index = index;
        }

        public int Index { get; protected set; }
        public PagePresentationsCollection Presentations { get; protected set; }
        public PagePresentation Presentation
        {
            get { return Presentations[Index]; }
        }
    }
}
