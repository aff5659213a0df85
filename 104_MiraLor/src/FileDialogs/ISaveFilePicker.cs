namespace MiraLor.FileDialogs
{
   /// <summary>
   /// Asks the user for a save path.
   /// </summary>
   public interface ISaveFilePicker
   {
       /// <summary>
       /// Opens a specialized dialog to choose the full path of a file to save to, relative to the suggested file name. 
       /// </summary>
       /// <param name="suggestedFileName">
       /// File name without extension. This is the name the purpose of which is just to show the name in the "File name" field; 
       /// it does not change folder.
       /// </param>
       /// <param name="defaultExtension">
       /// File name extension without dot, e.g. "docx" instead of ".docx", used for saving. 
       /// It is used to add an extension to the file name specified by the user if there is not one and if it is not "All Files".
       /// </param>
       /// <returns>The path to the file to save to or null if the user canceled.</returns>
       public string? PickSavePath(string suggestedFileName, string defaultExtension, string filter);
   }
}
