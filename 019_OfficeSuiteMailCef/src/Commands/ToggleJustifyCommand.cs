/*
 * Toolbar command that toggles full justification in the editor. It can always execute and reports
 * CommandsState.JustifyFull as its checked state, which the base class compares with its last
 * value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleJustifyCommand : ToggleCommandBase
    {
        public ToggleJustifyCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleJustifyFull();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.JustifyFull;
        }

        #endregion
    }
}
