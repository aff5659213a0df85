/*
 * Keeps one data dictionary per dialog name in a static store shared by the whole process, so a
 * dialog can restore values saved earlier.
 */
using System.Collections.Generic;

namespace Spreadsheet.Utils
{
    class DialogDataManager
    {
        private static Dictionary<string, Dictionary<string, object>> dialogDataStorage = new Dictionary<string, Dictionary<string, object>>();
        
        internal static Dictionary<string, object> GetDialogData(string dialog)
        {
            if (dialogDataStorage.ContainsKey(dialog))
            {
                return dialogDataStorage[dialog];
            }

            // Null means nothing has been saved for this dialog yet.
            return null;
        }

        /// <summary>
        /// Replaces any dictionary saved earlier under the same name.
        /// </summary>
        internal static void SetDialogData(string dialog, Dictionary<string, object> data)
        {
            if (dialogDataStorage.ContainsKey(dialog))
            {
                dialogDataStorage[dialog] = data;
            } 
            else
            {
                dialogDataStorage.Add(dialog, data);
            }
        }
    }
}
