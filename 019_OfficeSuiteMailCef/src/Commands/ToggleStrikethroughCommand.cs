/*
 * Toolbar command that toggles strikethrough in the editor. It can always execute and reports
 * CommandsState.Strikethrough as its checked state, which the base class compares with its last
 * value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleStrikethroughCommand : ToggleCommandBase
    {
        public ToggleStrikethroughCommand(HtmlEditor editor) : base(editor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleStrikethrough();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.Strikethrough;
        }

        #endregion
    }
}
