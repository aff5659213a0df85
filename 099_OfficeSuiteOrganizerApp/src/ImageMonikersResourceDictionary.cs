/*
 * Registers image monikers for XAML images kept in the Ocean theme assembly's resources. The
 * constructor adds OB_Image through the overridden AddImageMoniker.
 */
using QuareFen.Wpf.Controls.Themes;
using QuareFen.Wpf.Imaging;
using MiraLor.Themes;

namespace OfficeSuite.Organizer.App;

public class ImageMonikersResourceDictionary : CommonImageMonikersResourceDictionary, IImageMonikerResourceDictionary
{
    protected override void AddImageMoniker(string fileName)
    {
        // The moniker key is the file name itself. "OB_Image" maps to
        // Resources/Images/XAML/OB_Image.xaml as an external XAML image.
        this[fileName] = new ImageMoniker(fileName,
            $"pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Resources/Images/XAML/{fileName}.xaml",
            ImageType.Xaml,
            ImageLocation.External);
    }

    public ImageMonikersResourceDictionary()
    {
        AddImageMoniker("OB_Image");
    }
}
