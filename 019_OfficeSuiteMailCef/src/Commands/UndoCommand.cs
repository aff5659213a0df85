/*
 * Undo command whose availability follows the editor's CommandsState.CanUndo flag, which it keeps
 * cached in a field.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class UndoCommand : CommandBase
    {
        bool canUndo;

        public UndoCommand(HtmlEditor htmlEditor) : base(htmlEditor) { }

        #region CommandBase

        protected override void OnUpdateCommandsState()
        {
            // Raises CanExecuteChanged only when the cached flag differs, so repeated updates with
            // the same value don't make bound controls requery.
            if (canUndo != CommandsState.CanUndo)
            {
                canUndo = CommandsState.CanUndo;
                RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return canUndo;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ExecuteUndo();
        }

        #endregion
    }
}
