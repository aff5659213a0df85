/*
 * Toolbar command that toggles right alignment in the editor. It can always execute and reports
 * CommandsState.JustifyRight as its checked state, which the base class compares with its last
 * value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleAlignRightCommand : ToggleCommandBase
    {
        public ToggleAlignRightCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleJustifyRight();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.JustifyRight;
        }

        #endregion
    }
}
