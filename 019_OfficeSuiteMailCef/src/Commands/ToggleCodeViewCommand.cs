/*
 * Toolbar command that switches the editor into or out of code view. It can always execute and
 * reports CommandsState.IsInCodeView as its checked state, which the base class compares with its
 * last value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleCodeViewCommand : ToggleCommandBase
    {
        public ToggleCodeViewCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ExecuteToggleCodeView();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.IsInCodeView;
        }

        #endregion
    }
}
