/*
 * Toolbar command that toggles bold in the editor. It can always execute and reports
 * CommandsState.Bold as its checked state, which the base class compares with its last value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleBoldCommand : ToggleCommandBase
    {
        public ToggleBoldCommand(HtmlEditor editor) : base(editor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ExecuteToggleBold();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.Bold;
        }

        #endregion
    }
}
