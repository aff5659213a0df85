/*
 * Toolbar command that toggles underline in the editor. It can always execute and reports
 * CommandsState.Underline as its checked state, which the base class compares with its last value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleUnderlineCommand : ToggleCommandBase
    {
        public ToggleUnderlineCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleUnderline();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.Underline;
        }

        #endregion
    }
}
