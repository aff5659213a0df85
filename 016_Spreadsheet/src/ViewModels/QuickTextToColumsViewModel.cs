using System;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The quick text-to-columns command (the Data tab's QuickTextToColumns): while the engine splits the selection,
    /// IsCommandExecuting is set, and the engine's viewer writes the formula text directly rather than raising a
    /// selection change for each cell.
    /// </summary>
    internal static class QuickTextToColumsViewModel
    {
        internal static bool IsCommandExecuting { get; private set; }

        internal static void Execute(Action engineCall)
        {
            IsCommandExecuting = true;
            try
            {
                engineCall();
            }
            finally
            {
                IsCommandExecuting = false;
            }
        }
    }
}
