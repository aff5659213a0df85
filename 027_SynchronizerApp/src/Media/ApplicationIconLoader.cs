/*
 * Loads a System.Drawing icon by file name from the application's resources under /Images/Icons;
 * the caller owns the returned Icon and must dispose it.
 */
using System.Drawing;
using System.IO;
using System.Windows;

namespace SynchronizerApp.Media
{
    public class ApplicationIconLoader
    {
        public Icon Load(string fileName)
        {
            using (var iconStream = Application.GetResourceStream(new System.Uri($"/Images/Icons/{fileName}", System.UriKind.Relative)).Stream)
            {
                return new Icon(iconStream);
            }
        }
    }
}
