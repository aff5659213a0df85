namespace PDF
{
	/// <summary>
	/// The annotation subtypes that the engine creates and reports; the values are the engine's
	/// (CPdfAnnotation.TType).
	/// </summary>
	public enum AnnotationType
	{
		Unknown,
		Text,
		Link,
		FreeText,
		Line,
		Square,
		Circle,
		Polygon,
		PolyLine,
		Highlight,
		Underline,
		StrikeOut,
		Stamp,
		Ink,
		Popup,
		FileAttachment,
		Widget,
		Redact
	}
}
