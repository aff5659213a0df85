/*
 * RTF-to-HTML converter variant that embeds each picture inline as a base64 data URI.
 */
using System.IO;
using QuareFen.Formats.Rtf.Interpreter;
using QuareFen.Formats.Rtf.Converter.Html;
using QuareFen.Formats.Rtf.Logging;
using System.Drawing.Imaging;
using Image = System.Drawing.Image;

namespace OfficeSuite.Mail.Cef.Rtf;

class RtfHtmlConverterWithBase64Images : RtfHtmlConverter
{
	public RtfHtmlConverterWithBase64Images(ILogger logger, IRtfDocument rtfDocument)
		: base(logger, rtfDocument) { }

	public RtfHtmlConverterWithBase64Images(ILogger logger, IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
		: base(logger, rtfDocument, settings) { }

	protected override string GetImageSrc(int index, IRtfVisualImage visualImage)
	{
		byte[] imageData = visualImage.ImageDataBinary;
		RtfVisualImageFormat format = visualImage.Format;

		// Windows metafiles (WMF and EMF) are redrawn through System.Drawing and saved as PNG. The
		// format is switched to PNG so that the MIME type matches the new bytes.
		if (format == RtfVisualImageFormat.WMF || format == RtfVisualImageFormat.EMF)
		{
			ImageFormat imageFormat = ImageFormat.Png;
			format = RtfVisualImageFormat.PNG;

			using var image = Image.FromStream(new MemoryStream(imageData,
				0, imageData.Length));
			using MemoryStream stream = new MemoryStream();
			image.Save(stream, imageFormat);
			stream.Position = 0;
			imageData = stream.ToArray();
		}

		ImageFormat imageAdapterImageFormat = Settings.ImageAdapter.GetImageFormat(format);

		// The MIME subtype is the lowercased ImageFormat name, so ImageFormat.Png gives
		// "data:image/png;base64," followed by the encoded bytes.
		return "data:image/" + imageAdapterImageFormat.ToString().ToLower() + ";base64," + global::System.Convert.ToBase64String(imageData);

	}
}
