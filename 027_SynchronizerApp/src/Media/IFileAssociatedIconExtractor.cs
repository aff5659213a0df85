/*
 * Returns an image source for the icon associated with a file path.
 */
using System.Windows.Media;

namespace SynchronizerApp.Media
{
    public interface IFileAssociatedIconExtractor
    {
        ImageSource Extract(string filePath);
    }
}
