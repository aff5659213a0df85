namespace PDF
{
	/// <summary>
	/// How a widget or link is highlighted when pressed; the engine's values are cast straight to it.
	/// </summary>
	public enum AnnotationHighlightMode
	{
		Invert = 1
	}
}
