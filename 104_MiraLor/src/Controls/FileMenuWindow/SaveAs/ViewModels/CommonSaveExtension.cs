/*
 * Extension always returns an empty string, because the readonly field is set only by its
 * initializer.
 */
namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;


public class CommonSaveExtension : ISaveExtension
{
    private readonly string extension = string.Empty;

    public string Extension => extension;
}
