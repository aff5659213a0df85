/*
 * Image-moniker dictionary that adds nothing to its base and serves as this application's concrete
 * type.
 */
using QuareFen.Wpf.Controls.Themes;
using MiraLor.Themes;

namespace SynchronizerApp;

public class ImageMonikersResourceDictionary : CommonImageMonikersResourceDictionary, IImageMonikerResourceDictionary
{
        
}
