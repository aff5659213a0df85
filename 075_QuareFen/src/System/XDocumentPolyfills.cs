// Polyfill: the asynchronous XDocument.LoadAsync of newer .NET, which .NET Framework 4.8 lacks; it loads synchronously.
using System.Threading;
using System.Threading.Tasks;

namespace System.Xml.Linq
{
    internal static class XDocumentPolyfills
    {
        extension(XDocument)
        {
            public static Task<XDocument> LoadAsync(XmlReader reader, LoadOptions options, CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                return Task.FromResult(XDocument.Load(reader, options));
            }
        }
    }
}
