/*
 * Signature for handlers of events that carry a PresentationEventArgs.
 */
using PDF.Controls.Collections;
using PDF.Controls.Events;
using System.Windows;

namespace PDF.Controls.Events
{
    public delegate void PresentationEventHandler(object sender, PresentationEventArgs args);
}
