/*
 * Picks an icon embedded in the assembly by the file name's extension, sizes it for the current
 * screen DPI and returns it as a WPF ImageSource. LoadSizedIcon first gets the scaled pixel size
 * from GetDpiSpecificIconSize, then reads the matching manifest resource. If loading throws, or
 * yields no image, a default image loaded by name is returned instead.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using QuareFen.Wpf;
using QuareFen.Wpf.ResourceResolution;
using DpiHelper = OfficeSuite.Framework.Wpf.DpiHelper;

namespace MiraLor
{
    static class CommonDpiAwareImageTools
    {
        static string assemblyString = "MiraLor.Images.FileTypesIcons";
        static string iconExtension = ".ico";
        public static ImageSource LoadSizedIcon(string fileName, string defaultIconName, int size = 32)
        {
            ImageSource icon = null;
            // With the default size of 32, the medium band gives 40, the large band 48 and the
            // extra-large band 64.
            var iconSize = GetDpiSpecificIconSize(size);

            var ext = Path.GetExtension(fileName).ToLower(CultureInfo.InvariantCulture);

            // The extension keeps its leading dot and is lowercased, so "Report.DOCX" looks up the
            // resource "MiraLor.Images.FileTypesIcons.docx.ico".
            string path = assemblyString + ext + iconExtension;

            try
            {
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path))
                using (var sizedIcon = new System.Drawing.Icon(stream, new System.Drawing.Size(iconSize, iconSize)))
                {
                    icon = sizedIcon.ToImageSource();
                }
            }
            catch
            {
                //ignored
            }
            finally
            {
                // Running the fallback in finally covers both a caught exception and a load that
                // left icon null.
                if (icon == null)
                {
                    icon = DpiAwareImageTools.LoadImageWithExtension(defaultIconName);
                }
            }

            return icon;
        }

        internal static int GetDpiSpecificIconSize(int size)
        {
            int dpi = DpiHelper.GetCurrentDPI();
            // A DPI outside all four bands keeps the size unchanged, as the small band does.
            if (DpiHelper.SmallLowerTreshold <= dpi && dpi <= DpiHelper.SmallUpperTreshold)
            {
                size = size;
            }
            else if (DpiHelper.MediumLowerTreshold <= dpi && dpi <= DpiHelper.MediumUpperTreshold)
            {
                // The cast truncates, so a size of 25 becomes 31, not 31.25.
                size = (int)(size * 1.25);
            }
            else if (DpiHelper.LargeLowerTreshold <= dpi && dpi <= DpiHelper.LargeUpperTreshold)
            {
                size = (int)(size * 1.5);
            }
            else if (DpiHelper.XLargeLowerTreshold <= dpi && dpi <= DpiHelper.XLargeUpperTreshold)
            {
                size = (int)(size * 2);
            }
            return size;
        }
    }
}
