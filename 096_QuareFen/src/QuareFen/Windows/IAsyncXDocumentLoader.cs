/*
 * Loads an XML document from a stream asynchronously, with support for cancellation.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace QuareFen.Windows;

public interface IAsyncXDocumentLoader
{
    public Task<XDocument> LoadAsync(Stream stream, CancellationToken cancellationToken);
}
