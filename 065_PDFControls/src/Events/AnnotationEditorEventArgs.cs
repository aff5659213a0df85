/*
 * Event data that carries the annotation editor an event concerns; only subclasses can replace it.
 */
using System;
using PDF.Controls.Annotations;
using System.Windows;

namespace PDF.Controls.Events;

public class AnnotationEditorEventArgs : EventArgs
{
    public AnnotationEditor Editor { get; protected set; }
    public AnnotationEditorEventArgs(AnnotationEditor editor)
    {
        Editor = editor;
    }
}
