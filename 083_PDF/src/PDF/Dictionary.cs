namespace PDF
{
	/// <summary>
	/// A PDF dictionary object, over the engine's dictionary.
	/// </summary>
	public partial class Dictionary
	{
		protected unsafe CPdfDictionary* m_pDictionary;

		/// <summary>
		/// Creates a new, empty dictionary.
		/// </summary>
		public unsafe Dictionary()
		{
			m_pDictionary = UnsafeNativeMethods.CreatePdfDictionary();
		}

		internal unsafe Dictionary(CPdfDictionary* dictionary)
		{
			m_pDictionary = dictionary;
		}

		internal unsafe CPdfDictionary* PdfDictionary()
		{
			return m_pDictionary;
		}
	}
}
