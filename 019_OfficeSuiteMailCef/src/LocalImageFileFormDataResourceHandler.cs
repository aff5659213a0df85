/*
 * CEF resource handler that reads a posted local file URI and runs the image file processor on
 * that path. It answers with the result as camel-case JSON with no-cache headers, working on a
 * thread-pool task that resumes CEF through the callback.
 */
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace OfficeSuite.Mail.Cef;

internal class LocalImageFileFormDataResourceHandler : ResourceHandler, ILocalImageFileFormDataResourceHandler
{
	private readonly IImageFileProcessor imageFileProcessor;

	public LocalImageFileFormDataResourceHandler(IImageFileProcessor imageFileProcessor) : base("text/html", null)
	{
		this.imageFileProcessor = imageFileProcessor;
		AutoDisposeStream = true;

		Headers.Add(new NameValueCollection(StringComparer.InvariantCultureIgnoreCase) { { "Content-Type", "application/json" }, { "Cache-Control", "no-cache, no-store, must-revalidate" }, { "Pragma", "no-cache" }, { "Expires", "0" } });
	}

	public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
	{
		CefReturnValue result = CefReturnValue.Continue;

		// Only a request whose post data holds exactly one element is handled asynchronously. Any
		// other request, including a null one, returns Continue with no stream set.
		if (request?.PostData?.Elements.Count == 1)
		{
			result = CefReturnValue.ContinueAsync;

			Task.Run(async () =>
			{
				try
				{
				// The element's bytes are decoded as UTF-8 and must form an absolute file-scheme
				// URI; any other text leaves the status and stream unset.
				if (Uri.TryCreate(Encoding.UTF8.GetString(request.PostData.Elements.First().Bytes), UriKind.RelativeOrAbsolute, out Uri? fileUri) && fileUri.IsAbsoluteUri && fileUri.Scheme == Uri.UriSchemeFile)
				{
					var path = fileUri.LocalPath;
					var result = await imageFileProcessor.ProcessAsync(path);

					var stream = new MemoryStream();

					// A null processing result still gives status 200 with an empty body.
					if (result != null)
					{
						var jsonSettings = new JsonSerializerSettings
						{
							ContractResolver = new CamelCasePropertyNamesContractResolver(),
							StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
						};

						string resultString = JsonConvert.SerializeObject(result, jsonSettings);
						var bytes = Encoding.UTF8.GetBytes(resultString);
						stream.Write(bytes, 0, bytes.Length);
					}

					stream.Position = 0;

					StatusCode = 200;
					Stream = stream;
				}

				}
				finally
				{
					// Runs even when processing throws, so CEF is not left waiting on the request.
					callback.Continue();
				}
			});
		}

		return result;
	}
}
