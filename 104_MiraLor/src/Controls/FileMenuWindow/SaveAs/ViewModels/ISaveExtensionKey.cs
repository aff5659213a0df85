/*
 * Contract for objects that return a string key from Key.
 */
namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    public interface ISaveExtensionKey
    {
        string Key();
    }
}
