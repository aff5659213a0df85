/*
 * Implements the save-extension key contract by always returning the fixed key string
 * JPEGOnlyFilter.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;


namespace PDFEditorApp.SaveAs.ViewModels
{
    class JPEGSaveExtensionKey : ISaveExtensionKey
    {
        public string Key()
        {
            return "JPEGOnlyFilter";
        }
    }
}
