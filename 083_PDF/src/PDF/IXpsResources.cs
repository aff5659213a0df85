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
	}
}
