/*
 * Hands a dialog a deferred operation as a delegate; nothing runs here, and whoever receives it
 * invokes it with a cancellation token and awaits the task.
 */
using QuareFen.Framework.Wpf.DialogService;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class MoveRootFolderDialogParameters : IDialogParameters
    {
        public MoveRootFolderDialogParameters(Func<CancellationToken, Task> executeMoveFunc)
        {
            ExecuteMoveFunc = executeMoveFunc;
        }

        public Func<CancellationToken, Task> ExecuteMoveFunc { get; }
    }
}
