/*
 * Command that toggles an unordered list in the editor. It can always execute and uses
 * CommandsState.UnorderedList as its checked state.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ToggleUnorderedListCommand : ToggleCommandBase
    {
        public ToggleUnorderedListCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        #region ICommand

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleUnorderedList();
            // Refreshes the toggle state straight after the change, raising ToggleStateChanged
            // from the current state instead of waiting for the next update.
            OnUpdateCommandsState();
        }

        #endregion

        #region ToggleCommandBase

        protected override bool GetToggleState()
        {
            return CommandsState.UnorderedList;
        }

        #endregion
    }
}
