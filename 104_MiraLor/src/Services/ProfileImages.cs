/*
 * Returns a decoded avatar image for an account, or null when the URL is blank or fetching fails.
 * Bytes are cached in the image repository only when the signed-in user matches the account. For a
 * Facebook login the cache is revalidated against the server's Last-Modified header. For other
 * logins the cache is reused while the stored URI equals the requested one. For any other account
 * the image is downloaded without caching. Decoding runs off the calling thread and produces a
 * frozen BitmapImage.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using MiraLor.Cloud;

namespace MiraLor.Services
{
	public class ProfileImages : IProfileImages
	{
		private readonly IFileDownloader downLoader;
		private readonly IImageRepository storage;

		private readonly IBrivoViaService brivoVia;
		private readonly ILogger logger;

		public ProfileImages(IImageRepository repository, IBrivoViaService brivoVia, ILogger logger)
		{
			downLoader = new FileDownloader();
			storage = repository;
			this.brivoVia = brivoVia;
			this.logger = logger;
		}

		public Task<ImageSource?> GetUserProfileImage(string account, string? url, CancellationToken ct)
		{
			return GetImageOrDefault(account, url, ct);
		}

		/// <summary>
		/// Task.Run moves decoding onto a thread-pool thread so large images do not block the
		/// caller.
		/// </summary>
		private static Task<BitmapImage> LoadImageFromByteArrray(byte[] imageData)
		{
			return Task.Run(() =>
			{
				var image = new BitmapImage();
				image.BeginInit();
				image.StreamSource = new MemoryStream(imageData);
				image.EndInit();
				// Freezing makes the bitmap read-only, so threads other than the thread-pool
				// thread that created it, such as the UI thread, may use it.
				image.Freeze();

				return image;
			});
		}

		private async Task<ImageSource?> GetImageOrDefault(string account, string? url, CancellationToken ct)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				return null;
			}

			BitmapImage? image;
			try
			{
				byte[] bytes;
				if (brivoVia.User.IsLogged && brivoVia.User.IsSame(account))
				{
					var imageData = storage.GetImage(account);
					if (brivoVia.User.LoginType == OfficeSuite.BrivoVia.Data.LoginType.facebook)
					{
						bytes = await GetFacebookImage(account, imageData, url);
					}
					else if (imageData is null || !string.Equals(imageData.Uri, url))
					{ // image from another url
						bytes = await downLoader.DownloadFileAsync(url, ct);

						// DateTime.MinValue marks an entry whose freshness is judged by URI alone,
						// not by a Last-Modified date.
						var toStore = new ImageData(account, url, bytes, DateTime.MinValue);
						storage.SaveImage(toStore);
					}
					else
					{ // same url
						bytes = imageData.Data;
					}
				}
				else
				{ // just download the image
					bytes = await downLoader.DownloadFileAsync(url, ct);
				}

				image = await LoadImageFromByteArrray(bytes);
			}
			catch (Exception e)
			{
				image = null;
				// Network failures are expected when offline, so a WebException yields null
				// silently while every other error is logged.
				if (e is not WebException) // do not log anything for exceptions similar to no net
				{
					logger.LogError("Failed to get avatar image", e);
				}
			}

			return image;
		}

		private async Task<byte[]> GetFacebookImage(string account, ImageData? storedData, string url)
		{
			using var client = new HttpClient();
			// ResponseHeadersRead leaves the body unread until needed, so it is never downloaded
			// when the cached copy is reused.
			using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
			response.EnsureSuccessStatusCode();

			// The cache wins when the server sends no Last-Modified at all, or one equal to the
			// stored date; for example, a stored 10:00 UTC and a header of 10:00 UTC return the
			// cached bytes.
			if (storedData is not null &&
				(response.Content.Headers.LastModified is not { } lastModified ||
				lastModified.UtcDateTime == storedData.LastModifiedDate))
			{
				// the image is the same as the one we have stored
				return storedData.Data;
			}

			// new image or newer than what we have,
			// extract the data and create a new ImageData.
			var bytes = await response.Content.ReadAsByteArrayAsync();
			var newImageData = new ImageData(
						account, url, bytes,
						response.Content.Headers.LastModified?.UtcDateTime ?? DateTime.MinValue);

			storage.SaveImage(newImageData);
			return newImageData.Data;
		}
	}
}
