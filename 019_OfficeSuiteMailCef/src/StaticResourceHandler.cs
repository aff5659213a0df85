/*
 * Base CEF handler that serves named in-memory text resources. Subclasses map a file name to
 * content and MIME type through TryGetResource, and the base writes the content as UTF-8 with
 * no-cache headers, answering synchronously.
 */
using System.Collections.Specialized;
using System.IO;
using System.Text;
using CefSharp;

namespace OfficeSuite.Mail.Cef;

public abstract class StaticResourceHandler : ResourceHandler, IStaticResourceHandler
{
	public StaticResourceHandler() : base("text/html", null)
	{
		AutoDisposeStream = true;

		Headers.Add(new NameValueCollection(StringComparer.InvariantCultureIgnoreCase) { { "Cache-Control", "no-cache, no-store, must-revalidate" }, { "Pragma", "no-cache" }, { "Expires", "0" } });
		Charset = "utf-8";
	}

	public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
	{
		byte[]? resourceBytes = null;

		var uri = new Uri(request.Url);

		// Only the last path segment is the key, and the query is not part of LocalPath, so
		// /scripts/app.js?v=1 looks up "app.js".
		var fileName = Path.GetFileName(uri.LocalPath);

		if (TryGetResource(fileName, out var resource))
		{
			var fileContent = resource.ResourceFileContent;

			var stream = new MemoryStream(fileContent.Length * 2);
			if (!string.IsNullOrEmpty(fileContent))
			{
				resourceBytes = Encoding.UTF8.GetBytes(fileContent);
				stream.Write(resourceBytes, 0, resourceBytes.Length);
			}

			stream.Position = 0;

			StatusCode = 200;
			MimeType = resource.MimeType;
			Stream = stream;
		}
		else
		{
			// A miss sets no stream, so the response is only the 404 status.
			StatusCode = 404;
		}

		return CefReturnValue.Continue;
	}

	protected abstract bool TryGetResource(string key, out ResourceDescriptor resource);

	protected class ResourceDescriptor
	{
		public string ResourceFileContent { get; set; }

		public string MimeType { get; set; }
	}
}
