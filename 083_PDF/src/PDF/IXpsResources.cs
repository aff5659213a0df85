using System;

namespace PDF
{
	/// <summary>
	/// The pixel layouts that an XPS page's images are written in.
	/// </summary>
	public enum XpsPixelFormat
	{
		RGB,
		RGBA
	}

	/// <summary>
	/// Where an XPS page encoder puts the resources that its page refers to.
	/// </summary>
	public interface IXpsResources
	{
		Uri AddImage(ObjectId id, Bitmap bitmap, int horizontalDpi, int verticalDpi, XpsPixelFormat format);

		/// <summary>The page's link to the dictionary of resources that all pages share.</summary>
		string GlobalResourceDictionary { get; }

		/// <summary>The part name of the font file that stands for descriptor's font; null when none is found.</summary>
		string FindFont(FontDescriptor descriptor, string cidFontCollection);

		/// <summary>The file of the installed face for a watermark's font; null when none is found.</summary>
		string FindWatermarkFont(string family, int weight, bool italic, int stretch);

		/// <summary>The part name of the image already written for id, with its size; null (and -1) when none.</summary>
		string FindImage(ObjectId id, out int width, out int height);

		bool ContainsResource(string key);
	}
}
