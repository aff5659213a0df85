/*
 * Opens a local file at startup through the base command. If extra-action text was supplied and
 * parses as an ExtraAction, that action then runs through an ActionExecutor built with the shared
 * event aggregator.
 */
using MiraLor;
using PDFCommon.CommandLine.Commands;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels;
using Prism.Events;
using CommonServiceLocator;
using Task = System.Threading.Tasks.Task;

namespace PDFEditorApp.CommandLine.Commands
{
    public class OpenFileCommand : OpenFileCommandBase
    {
        private readonly string extraActionString;

        public OpenFileCommand(string filePath, string extraActionString, MSWindow window, IRecoveryFilesManager recoveryFilesManager) : base(filePath, window, recoveryFilesManager)
        {
            this.extraActionString = extraActionString;
        }

        public override async Task Execute()
        {
            // An exception from opening or from the extra action is swallowed and ends in closing
            // the window, instead of reaching the caller.
            try
            {
                await base.Execute();

                // Runs only after base.Execute completes without throwing; null or unrecognized
                // text skips the action.
                if (System.Enum.TryParse(this.extraActionString, out ExtraAction extraAction))
                {
                    PDFEditorApp.Utils.ActionExecutor actionExecutor = new PDFEditorApp.Utils.ActionExecutor(ServiceLocator.Current.GetInstance<IEventAggregator>());
                    actionExecutor.Execute(extraAction);
                }
            }
            catch
            {
                this.window.Close();
            }
        }
    }
}
