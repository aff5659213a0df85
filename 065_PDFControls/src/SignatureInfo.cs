/*
 * Pairs a signature field with its widget and revision, reading the widget's page and visibility
 * once on construction.
 */
using System;
using System.Windows;

namespace PDF.Controls {
	public class SignatureInfo {
		public int Revision {get; private set; }
		public SignatureFormField Field { get; private set; }
		public ObjectId PageId { get; private set; }
		public ObjectId WidgetId { get; private set;}
		public bool IsWidgetVisible { get; private set; }

		public SignatureInfo(Document document, SignatureFormField field, ObjectId widgetId, int revision = 0) {
			Field = field;
			Revision = revision;
			WidgetId = widgetId;

			// Any failure opening the widget is swallowed, leaving PageId at its default and
			// IsWidgetVisible false.
			try {
				using (var widget = Annotation.Create(document, WidgetId)){
					PageId = widget.PageId;
					IsWidgetVisible = widget.IsVisible;
				}
			} catch (Exception) { }
		}
	}
}
