using Spreadsheet.Messages;
using System.Windows;


namespace Spreadsheet.Services
{
    class MessageService
    {
        /// <summary> Shows the requested message window </summary>
        /// <param name="messageIndex"> Expects the index of the message to show </param>
        /// <returns> Returns the answer of the dialog window </returns>
        internal static int ShowMessage(int messageIndex)
        {
            //By default, the result is equal to -1
            int returnValue = -1;

            //depending on the index of the message sent, show the dialog window
            switch (messageIndex)
            {
                // Index 1 shows the sort warning and returns its Result; any index other than 1 or
                // 2 returns -1 without showing anything.
                case 1:
                    SortWarning sortWarning = new SortWarning();
                    // The owner is null when there is no current application, and the dialog is
                    // then shown without an owner.
                    DialogService.ShowDialog(sortWarning, Application.Current?.MainWindow);
                    returnValue = sortWarning.Result;
                    break;

                // Index 2 shows the duplicate-removal warning and returns its Result.
                case 2:
                    RemoveDuplicatesWarning removeDuplicatesWarning = new RemoveDuplicatesWarning();
                    DialogService.ShowDialog(removeDuplicatesWarning, Application.Current?.MainWindow);
                    returnValue = removeDuplicatesWarning.Result;
                    break;

            }
            return returnValue;
        }
    }
}
