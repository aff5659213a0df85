namespace PDF
{
	/// <summary>
	/// The quadding of an annotation's text, as the PDF format numbers it.
	/// </summary>
	public enum AnnotationJustification
	{
		Left,
		Center,
		Right
	}
}
