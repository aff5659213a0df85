/*
 * Toolbar command that toggles centered alignment in the editor. It can always execute and reports
 * CommandsState.JustifyCenter as its checked state, which the base class compares with its last
 * value.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleAlignCenterCommand : ToggleCommandBase
    {
        public ToggleAlignCenterCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleJustifyCenter();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.JustifyCenter;
        }

        #endregion
    }
}
