/*
 * Loads icon images by path and supplies a default icon.
 */
using System.Windows.Media;

namespace SynchronizerApp.Media
{
    public interface IIconLoader
    {
        ImageSource LoadOrDefault(string path);

        ImageSource Load(string path);

        ImageSource GetDefault();
    }
}
