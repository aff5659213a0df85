/*
 * Records a signature field, its widget id and a revision. At construction it resolves the widget
 * annotation to read its page id and visibility; if resolving throws, PageId and IsWidgetVisible
 * keep their defaults.
 */
using System;
using PDF;

namespace PDF.Controls.Collections
{
	public class SignatureFieldInfo
	{
		public int Revision { get; private set; }
		public SignatureFormField Field { get; private set; }

		public ObjectId PageId { get; private set; }
		public ObjectId WidgetId { get; private set; }
		public bool IsWidgetVisible { get; private set; }

		public SignatureFieldInfo(Document document, SignatureFormField field, ObjectId widgetId, int revision = 0)
		{
			Field = field;
			Revision = revision;
			WidgetId = widgetId;

			try
			{
				Annotation widget = Annotation.Create(document, WidgetId);

				PageId = widget.PageId;
				IsWidgetVisible = widget.IsVisible;
			}
			catch (Exception) 
			{ }
		}
	}
}
