/*
 * Supplies the save-as extension by returning whatever was last stored in LastSaveExtension, which
 * starts as an empty string.
 */
namespace Spreadsheet.ViewModels.FileMenu.SaveAs
{
   using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

   public class SheetsSaveExtension : ISaveExtension
   {
      public string Extension => LastSaveExtension;

      public string LastSaveExtension { get; set; } = System.String.Empty;
   }
}
