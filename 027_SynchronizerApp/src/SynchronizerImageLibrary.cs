/*
 * Image library whose bitmap loader returns null for every moniker it is asked for.
 */
using System.Windows.Media.Imaging;
using QuareFen.Wpf.Imaging;
using MiraLor.Themes;

namespace SynchronizerApp;

public class SynchronizerImageLibrary : ImageLibrary
{
    protected override BitmapSource LoadBitmapImage(ImageMoniker imageMoniker)
    {
        return null;
    }
}
