using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace QuareFen.Windows;

public class DataPackageFactory
{
	/// <summary>
	///   Creates a WinRT DataPackage for sharing a file from a desktop (non-packaged) app.
	/// </summary>
	/// <param name="filePath">Full path on disk</param>
	/// <param name="fileName">Optional title</param>
	/// <param name="description">Optional description</param>
	/// <returns>A configured DataPackage</returns>
	public async Task<DataPackage> CreateFileDataPackage(string filePath, string? fileName,
		string? description)
	{
		// Throws when the path does not exist; the caller catches it.
		var storageFile = await StorageFile.GetFileFromPathAsync(filePath);
		var fileList = new List<IStorageItem> { storageFile };

		var dataPackage = new DataPackage();
		dataPackage.SetStorageItems(fileList);

		// A null title or description leaves the package property unset, while an empty string is
		// still applied.
		if (fileName != null)
		{
			dataPackage.Properties.Title = fileName;
		}

		if (description != null)
		{
			dataPackage.Properties.Description = description;
		}

		return dataPackage;
	}

	/// <summary>
	///   Creates a DataPackage that shares a URL with the Windows share UI.
	/// </summary>
	/// <param name="uri">The URL to share</param>
	/// <param name="displayName">Optional display title</param>
	/// <param name="description">Optional description</param>
	/// <returns>A configured DataPackage</returns>
	public DataPackage CreateUriDataPackage(Uri uri, string? displayName, string? description)
	{
		// --- Prepare HTML fragment ---
		var html =
			$"<a href='{uri}'>{displayName}</a>";
		// The HTML result is discarded, so the package only carries the URI.
		_ = HtmlFormatHelper.CreateHtmlFormat(html);

		var dataPackage = new DataPackage();

		// Share targets get the link in URI format only.
		dataPackage.SetUri(uri);

		if (displayName != null)
		{
			dataPackage.Properties.Title = displayName;
		}

		if (description != null)
		{
			dataPackage.Properties.Description = description;
		}

		return dataPackage;
	}
}
