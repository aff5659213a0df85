/*
 * Toolbar command that toggles left alignment in the editor. It can always execute and reports
 * CommandsState.JustifyLeft as its checked state, which the base class compares with its last
 * value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleAlignLeftCommand : ToggleCommandBase
    {
        public ToggleAlignLeftCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleJustifyLeft();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.JustifyLeft;
        }

        #endregion
    }
}
