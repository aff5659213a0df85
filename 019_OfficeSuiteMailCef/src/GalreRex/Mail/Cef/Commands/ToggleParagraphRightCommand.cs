/*
 * Right-hand counterpart of the left paragraph command: Execute calls ToggleParagraphRight on
 * AssociatedHtmlEditor, CanExecute always returns true whatever the parameter, and the state comes
 * from CommandsState.ParagraphRight.
 */
using GalreRex.Mail.Cef.Constants;
using GalreRex.Mail.Cef.Utils;
using GalreRex.Organizer.Storage.Messages;

namespace GalreRex.Mail.Cef.Commands
{
    public class ToggleParagraphRightCommand : ToggleCommandBase
    {
        public ToggleParagraphRightCommand(HtmlEditor htmlEditor) : base(htmlEditor) { }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ToggleParagraphRight();
        }

        protected override bool GetToggleState()
        {
            return CommandsState.ParagraphRight;
        }
    }
}
