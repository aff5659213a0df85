
/*
 * Save-extension key implementation that always returns an empty key.
 */
namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

public class CommonSaveExtensionKey : ISaveExtensionKey
{
    public string Key()
    {
        return string.Empty;
    }
}
