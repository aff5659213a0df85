/*
 * Toolbar command that toggles italic in the editor. It can always execute and reports
 * CommandsState.Italic as its checked state, which the base class compares with its last value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleItalicCommand : ToggleCommandBase
    {
        public ToggleItalicCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleItalic();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.Italic;
        }

        #endregion
    }
}
