using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Utils;

using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;

using System;
using System.IO;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Cef;

/// <summary>
/// Processes image files and converts them to Base64 data URLs.
/// </summary>
public class Base64DataUrlImageFileProcessor : IImageFileProcessor
{
	private readonly OfficeSuite.Framework.ILogger logger;

	/// <summary>
	/// Initializes a new instance of the <see cref="Base64DataUrlImageFileProcessor"/> class.
	/// </summary>
	/// <param name="logger">The logger instance to be used for logging errors and information (required).</param>
	public Base64DataUrlImageFileProcessor(OfficeSuite.Framework.ILogger logger)
	{
		this.logger = logger;
	}

	/// <summary>
	/// Asynchronously processes an image file and returns its Base64 encoded data URL.
	/// </summary>
	/// <param name="filePath">The file path of the image (required).</param>
	/// <returns>A task representing the asynchronous operation, containing the Base64 data URL string.</returns>
	public async Task<object> ProcessAsync(string filePath)
	{
		// Stays null when the file is missing or loading fails, so the caller gets a result
		// holding null rather than an exception.
		string base64DataUrl = null;

		try
		{
			if (File.Exists(filePath))
			{
				ImageStreamResult loadedImage = await ImageUtils.GetImageStreamAsync(filePath);

				// The MIME type is taken from the file extension, not from the image content, so a
				// wrongly named file yields a mismatched data URL.
				string mimeType = MediaTypeUtils.GetMimeTypeFromExtension(Path.GetExtension(filePath));
				MemoryStream stream = loadedImage.Stream;

				// Disposes the loaded image stream once its bytes have been copied into the
				// string.
				using (stream)
				{
					// Example: a PNG gives "data:image/png;base64,iVBOR...".
					base64DataUrl = "data:" + mimeType + ";base64," + Convert.ToBase64String(stream.ToArray());
				}
			}
		}
		catch (Exception ex)
		{
			// Errors are logged and swallowed; the result then carries null.
			logger.LogError(ex);
		}

		return new AsyncResult<string>(base64DataUrl);
	}
}
