/*
 * Declares the handler signatures for annotation view events and their unlock events.
 */
using System.Windows;

namespace PDF.Controls.Events
{
	public delegate void AnnotationViewEventHandler(object sender, AnnotationViewEventArgs args);
	public delegate void AnnotationViewUnlockEventHandler(object sender, AnnotationViewUnlockEventArgs args);
}
