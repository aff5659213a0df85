namespace PDFApp
{
    using System;

    enum FreeTextType 
    {
        Date = 0,
        Text = 1,
        Callout = 2,
        TypeWriter = 3
    }

    public interface IXamlSerializable
    {
        void StoreXamlFilePath(string path);

        string GetXamlFilePath();
    }

	/// <summary>
	/// View modes
	/// </summary>
    public enum ViewMode
    {
		/// <summary>
		/// Single Page
		/// </summary>
		SinglePage,
		/// <summary>
		/// TwoPages
		/// </summary>
		TwoPages,
		/// <summary>
		/// Continuous
		/// </summary>
		Continuous,
		/// <summary>
		/// TwoPagesContinuous
		/// </summary>
		TwoPagesContinuous
	}

	/// <summary>
	/// Insert annotation modes
	/// </summary>
	public enum InsertAnnotationMode
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// Immediately
		/// </summary>
		Immediately = 1 << 0,

		/// <summary>
		/// EmbedInPage
		/// </summary>
		EmbedInPage = 1 << 1,

		/// <summary>
		/// Repeat
		/// </summary>
		Repeat = 1 << 2,

		/// <summary>
		/// EmbedInPageRepeat
		/// </summary>
		EmbedInPageRepeat = EmbedInPage | Repeat,
	}
}
