/*
 * An always-enabled command that passes its parameter to the editor as the replacement text. A
 * non-string parameter arrives as null.
 */
namespace OfficeSuite.Mail.Cef.Commands
{
    public class ReplaceMisspellingCommand : CommandBase
    {
        public ReplaceMisspellingCommand(HtmlEditor htmlEditor) : base(htmlEditor)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AssociatedHtmlEditor.ExecuteReplaceMisspelling(parameter as string);
        }
    }
}
