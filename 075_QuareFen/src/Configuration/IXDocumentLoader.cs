using System.Xml.Linq;

namespace QuareFen.Configuration
{
    public interface IXDocumentLoader
    {
        bool TryLoadDocument(string documentPath, out XDocument? xDocument);
    }
}
