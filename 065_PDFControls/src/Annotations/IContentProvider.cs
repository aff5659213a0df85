namespace PDF.Controls.Annotations
{
	/// <summary>
	/// Text source for an editor: its current contents, its length limit, and in-place replacement.
	/// </summary>
	public interface IContentProvider
	{
		string Contents { get; }

		/// <summary>
		/// Limit on the length of Contents.
		/// </summary>
		int MaxLength { get; }

		/// <summary>
		/// replace a text at a given offset with a start character. 
		/// </summary>
		/// <param name="offset">Replacement start offset</param>
		/// <param name="len">Number of character to remove. 0, for simple insertion (no removal).</param>
		/// <param name="replacement">Replacement text</param>
		void Replace (int offset, int len, string replacement);
	}
}
