using System.Xml.Linq;

namespace QuareFen.Configuration
{
    public interface IXDocumentProvider
    {
        XDocument? GetDocument();

        bool FileExists();
    }
}
