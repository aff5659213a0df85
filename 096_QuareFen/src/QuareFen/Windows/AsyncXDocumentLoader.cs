/*
 * Parses an XML stream into an XDocument asynchronously. The stream is wrapped in a 64 KB buffer
 * and a reader that ignores DTDs, whitespace and comments.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace QuareFen.Windows
{
	public class AsyncXDocumentLoader : IAsyncXDocumentLoader
	{
		public async Task<XDocument> LoadAsync(Stream stream, CancellationToken cancellationToken)
		{
			// Disposing the BufferedStream when the method ends also disposes the caller's stream.
			using var buffered = new BufferedStream(stream, 1 << 16);

			var settings = new XmlReaderSettings
			{
				Async = true,
				DtdProcessing = DtdProcessing.Ignore,
				IgnoreWhitespace = true,
				IgnoreComments = true
			};
			using var xr = XmlReader.Create(buffered, settings);

			return await XDocument.LoadAsync(xr, LoadOptions.None, cancellationToken).ConfigureAwait(false);
		}
	}
}
