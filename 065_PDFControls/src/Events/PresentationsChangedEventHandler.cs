/*
 * Signature for handlers of events that carry a PresentationsChangedEventArgs.
 */
using PDF.Controls.Collections;
using PDF.Controls.Events;
using System.Windows;

namespace PDF.Controls.Events
{
    public delegate void PresentationsChangedEventHandler(object sender, PresentationsChangedEventArgs args);
}
