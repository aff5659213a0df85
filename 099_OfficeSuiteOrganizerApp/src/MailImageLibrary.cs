/*
 * Image library for the mail app. LoadBitmapImage yields no bitmap. LoadImageFallback resolves a
 * moniker key by first asking DpiAwareImageTools for a png, then asking a DPI-aware loader that
 * reads Resources/Images from the Ocean theme assembly.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using QuareFen.Wpf;
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.ResourceResolution;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Organizer.App;

public class MailImageLibrary : ImageLibrary
{
    public MailImageLibrary()
    {
        // Built in the constructor, so the field is set before any fallback lookup can use it.
        dpiAwareImageLoader = new DpiAwareImageLoader
                              {
                                  ImagesPath = @"Resources/Images",
                                  ResourceAssemblyName = @"OfficeSuite.Mail.Themes.Ocean"
                              };
    }

    private DpiAwareImageLoader dpiAwareImageLoader;

    protected override BitmapSource LoadBitmapImage(ImageMoniker imageMoniker)
    {
        return null;
    }

    protected override object LoadImageFallback(string monikerKey, FrameworkElement frameworkElement)
    {
        object source = DpiAwareImageTools.LoadImage(monikerKey, "png");
        // The loader is consulted only when the png lookup returns null. If both lookups return
        // null, the caller receives null.
        if (source == null)
        {
            source = dpiAwareImageLoader.LoadImage(monikerKey);
        }

        return source;
    }
}
