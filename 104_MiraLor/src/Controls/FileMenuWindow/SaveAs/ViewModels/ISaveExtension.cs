/*
 * Exposes a read-only file extension string for a save target.
 */
namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    public interface ISaveExtension
    {
        string Extension { get; }
    }
}
