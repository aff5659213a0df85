using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// What the Save As dialog starts with: the file name it proposes, the one save extension key it
    /// offers (null: every type the document can be saved as) and its title.
    /// </summary>
    public class SaveAsDialogParameters : IDialogParameters
    {
        public SaveAsDialogParameters(string forcedFileName, ISaveExtensionKey saveExtensionKey, string title = null)
        {
            ForcedFileName = forcedFileName;
            SaveExtension = saveExtensionKey == null ? null : new FileMenuSaveAsViewModel.SaveExtensionOfKey(saveExtensionKey);
            Title = title;
        }

        public string ForcedFileName { get; }

        public ISaveExtension SaveExtension { get; }

        public string Title { get; }
    }
}
