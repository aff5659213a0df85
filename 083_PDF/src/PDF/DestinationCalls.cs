using System;

namespace PDF
{
	// The halves of the wrapper's go-to actions and destinations that the bookmarks' action
	// editors (119's CreateGoToActionViewModel, GoToActionViewModel) call: each hands its
	// arguments to the engine and turns its error code into PDF.Error.

	public partial class ActionGoTo
	{
		/// <summary>A new action of document that shows the whole page pageId in the window.</summary>
		public static unsafe ActionGoTo CreateFit(Document document, ObjectId pageId)
		{
			CPdfAction* action = null;
			Error.ThrowIfError(Module1.ActionGoToCreateFit(document.PdfDocument(), pageId.mObject, pageId.mGeneration, &action));
			GC.KeepAlive(document);
			return new ActionGoTo(action);
		}

		/// <summary>A new action of document that fits the width of the page pageId, with top at the window's top.</summary>
		public static unsafe ActionGoTo CreateFitH(Document document, ObjectId pageId, double top)
		{
			CPdfAction* action = null;
			Error.ThrowIfError(Module1.ActionGoToCreateFitH(document.PdfDocument(), pageId.mObject, pageId.mGeneration, top, &action));
			GC.KeepAlive(document);
			return new ActionGoTo(action);
		}
	}

	public partial class Destination
	{
		/// <summary>
		/// The zoom of an XYZ destination (1 is 100%); null where it keeps the viewer's zoom.
		/// </summary>
		public unsafe double? Zoom
		{
			get
			{
				double zoom = 0;
				bool hasZoom = false;
				Error.ThrowIfError(Module1.DestinationGetZoom(m_pDestination, &zoom, &hasZoom));
				GC.KeepAlive(this);
				return hasZoom ? zoom : (double?)null;
			}
		}
	}
}
