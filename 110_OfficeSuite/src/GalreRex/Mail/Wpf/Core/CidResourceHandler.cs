/*
 * Serves cid: URLs in the embedded browser by loading the referenced part of the current message
 * into a pooled memory stream, with a PNG file in the user temp folder as a fallback.
 * ProcessRequest starts the load in the background and returns true at once. The continuation
 * stores the result in contentStream and then signals the browser to continue or cancel. Only
 * after that signal does the browser call GetResponseHeaders, which takes the length from
 * contentStream, and then ReadResponse, which drains that stream in chunks.
 */
using System;
using System.Buffers;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using Microsoft.IO;
using GalreRex.Framework;
using GalreRex.Mail.Cef;
using GalreRex.Mail.Core;
using GalreRex.Organizer.Configuration;

namespace GalreRex.Mail.Wpf.Core
{
	public class CidResourceHandler : ICidResourceHandler
	{
		private readonly IGlobalSettings settings;
		private readonly IMailContext mailContext;
		private readonly IMailMessageLoader mailMessageLoader;
		private readonly ILogger logger;
		private RecyclableMemoryStreamManager recyclableMemoryStreamManager;
		/// <summary>
		/// Set by the ProcessRequest continuation and read by GetResponseHeaders and ReadResponse;
		/// it is null when neither the message part nor the fallback file was found.
		/// </summary>
		private Stream contentStream;
		private CancellationTokenSource tcs = new CancellationTokenSource();

		public CidResourceHandler(IMailContext mailContext, IMailMessageLoader mailMessageLoader, RecyclableMemoryStreamManager recyclableMemoryStreamManager, IGlobalSettings settings, ILogger logger)
		{
			this.mailContext = mailContext;
			this.mailMessageLoader = mailMessageLoader;
			this.recyclableMemoryStreamManager = recyclableMemoryStreamManager;
			this.settings = settings;
			this.logger = logger;
		}

		public void Cancel()
		{
		}

		/// <summary>
		/// Requests for these resources neither read nor store cookies.
		/// </summary>
		public bool CanGetCookie(Cookie cookie) => false;

		public bool CanSetCookie(Cookie cookie) => false;

		public void Dispose()
		{
			this.contentStream?.Dispose();
		}

		public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
		{
			response.StatusCode = 200;
			response.StatusText = "OK";
			response.ResponseHeaders = new NameValueCollection(StringComparer.InvariantCultureIgnoreCase) {
					{ "Cache-Control", "private" },
				};

			// With no content the length is 0, so the response is empty.
			responseLength = this.contentStream?.Length ?? 0;
			redirectUrl = null;
		}

		public bool ProcessRequest(IRequest request, ICallback callback)
		{
			_ = Task.Run(async () =>
			{
				Stream recyclableMemoryStream = this.recyclableMemoryStreamManager.GetStream();
				// For example "cid:image001" becomes "image001".
				var cid = request.Url.Replace("cid:", string.Empty);
				bool loaded;
				try
				{
					loaded = await this.mailMessageLoader.LoadMessagePartAsync(this.mailContext.MessageId, cid, recyclableMemoryStream, this.tcs.Token);
				}
				catch
				{
					// The pooled stream is released before rethrowing; the fault is then logged in
					// the continuation and the request is cancelled.
					recyclableMemoryStream?.Dispose();
					throw;
				}
				if (!loaded)
				{
					try
					{
						recyclableMemoryStream?.Dispose();
						// Nulled so that, if no fallback file opens, the continuation receives
						// null and the response is empty.
						recyclableMemoryStream = null;
						var folder = this.settings.UserTempDir + "\\";
						// For example cid "logo" becomes UserTempDir + "\logo.png".
						var path = folder + cid + ".png";
						// Both paths are resolved to full paths, so a cid containing "..\" that
						// leads outside the temp folder is not opened.
						if (IsInsideFolder(folder, path))
						{
							recyclableMemoryStream = File.OpenRead(path);
						}
					}
					catch (FileNotFoundException)
					{
					}
				}

				return recyclableMemoryStream;
			}, this.tcs.Token).ContinueWith((task) =>
			{
				if (task.IsFaulted)
				{
					this.logger.LogException(task.Exception);
					callback.Cancel();
				}
				else
				{
					this.contentStream = task.Result;
					if (this.contentStream != null)
					{
						// Rewound so that ReadResponse starts at the first byte.
						this.contentStream.Position = 0;
					}

					callback.Continue();
				}

				this.tcs?.Dispose();
			});

			return true;
		}

		private static bool IsInsideFolder(string folder, string path)
		{
			var fullFolder = Path.GetFullPath(folder);
			var fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
		}

		public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
		{
			// use this to free callback immediately
			using (callback)
			{
				// Each call copies at most dataOut.Length bytes. Rent may hand back a larger
				// array, but only length bytes are used. Returning false once Read yields 0 ends
				// the response.
				var length = (int)dataOut.Length;
				bytesRead = 0;
				var arrayPool = ArrayPool<byte>.Shared;
				var buffer = arrayPool.Rent(length);

				try
				{
					bytesRead = this.contentStream.Read(buffer, 0, length);
					dataOut.Write(buffer, 0, bytesRead);
				}
				finally
				{
					arrayPool.Return(buffer);
				}

				return bytesRead > 0;
			}
		}
	}
}
