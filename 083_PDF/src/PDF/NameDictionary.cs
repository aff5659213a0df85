namespace PDF
{
	/// <summary>
	/// A document's name dictionary, over the engine's document.
	/// </summary>
	public partial class NameDictionary
	{
		protected unsafe CPdfDocument* m_pDocument;

		internal unsafe NameDictionary(CPdfDocument* document)
		{
			m_pDocument = document;
		}
	}
}
