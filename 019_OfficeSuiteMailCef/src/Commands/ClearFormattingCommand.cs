/*
 * An always-enabled command that ignores its parameter and asks the associated editor to clear
 * formatting.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ClearFormattingCommand : CommandBase
    {
        public ClearFormattingCommand(HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ClearFormatting();
        }
    }
}
