/*
 * Implements the save-extension key contract by always returning the fixed key string
 * PNGOnlyFilter.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;


namespace PDFEditorApp.SaveAs.ViewModels
{
    class PNGSaveExtensionKey : ISaveExtensionKey
    {
        public string Key()
        {
            return "PNGOnlyFilter";
        }
    }
}
