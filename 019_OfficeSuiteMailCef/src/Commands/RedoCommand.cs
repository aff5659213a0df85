/*
 * A redo command that is enabled while the latest editor state reports CanRedo.
 */
using System.Windows;
using QuareFen;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class RedoCommand : CommandBase
    {
        private bool canRedo;
        public RedoCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        protected override void OnUpdateCommandsState()
        {
            // The cached flag is updated and CanExecuteChanged is raised only on a change, so
            // identical updates cause no requery.
            if(canRedo != CommandsState.CanRedo)
            {
                canRedo = CommandsState.CanRedo;
                RaiseCanExecuteChanged();
            }
        }

        public override bool CanExecute(object parameter)
        {
            return canRedo;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ExecuteRedo();
        }
    }
}
