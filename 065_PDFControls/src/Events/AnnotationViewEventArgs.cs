using System;
using PDF.Controls.Annotations;

namespace PDF.Controls.Events
{
	/// <summary>
	/// The annotation view that an event of the document view is about.
	/// </summary>
	public class AnnotationViewEventArgs : EventArgs
	{
		public AnnotationViewEventArgs(AnnotationView view)
		{
			View = view;
		}

		public AnnotationView View { get; }
	}

	/// <summary>
	/// The annotation view that the user asks to unlock.
	/// </summary>
	public class AnnotationViewUnlockEventArgs : AnnotationViewEventArgs
	{
		public AnnotationViewUnlockEventArgs(AnnotationView view) : base(view)
		{
		}
	}
}
