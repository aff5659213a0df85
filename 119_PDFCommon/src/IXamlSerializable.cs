/*
 * Stores and returns the path of a XAML file for an object.
 */
namespace PDFCommon
{
    public interface IXamlSerializable
    {
        void StoreXamlFilePath(string path);
        string GetXamlFilePath();
    }
}
