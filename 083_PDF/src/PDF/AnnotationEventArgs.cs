/*
 * Event data that carries one Annotation, set at construction and exposed read-only to event
 * handlers.
 */
using System;

namespace PDF
{
    public class AnnotationEventArgs : EventArgs
    {
        private Annotation mAnnotation;

        public Annotation Annotation
        {
            get { return mAnnotation; }
        }

        public AnnotationEventArgs(Annotation annotation)
        {
            mAnnotation = annotation;
        }
    }
}
